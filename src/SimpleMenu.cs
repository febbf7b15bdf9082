/// <summary>
/// Public Show and Hide that wrap Menu&lt;T&gt;'s protected Open and Close.
/// </summary>
public abstract class SimpleMenu<T> : Menu<T> where T : SimpleMenu<T>
{  
    public static void Show()
    {
        Open();
    }

    public static void Hide()
    {
        Close();
    }
}
