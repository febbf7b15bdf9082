/*
 * Generic menu base with one static Instance per menu type; Awake sets it and OnDestroy clears it.
 * Open instantiates the prefab through MenuManager when there is no instance, or reactivates the
 * existing one, then pushes it and calls OnOpen. Close calls OnClose and asks MenuManager to pop
 * the menu. Back closes the menu by default.
 */
using UnityEngine;

public abstract class Menu<T> : Menu where T : Menu<T>
{
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {  
        // Open depends on this running during instantiation, before it reads Instance, so
        // overrides must call base.Awake.
        Instance = (T) this;
    }

    protected virtual void OnDestroy()
    {
        Instance = null;
    }

    protected static void Open()
    {
        if (Instance == null)
        {
            // Create a new instance
            MenuManager.Instance.CreateInstance<T>();
        }
        else
        {
            // Otherwise restore the menu's game object
            Instance.gameObject.SetActive(true);
        }

        MenuManager.Instance.OpenMenu(Instance);
        Instance.OnOpen();
    }

    protected virtual void OnOpen()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected static void Close()
    {
        if (Instance == null)
        {
            Debug.LogErrorFormat("Trying to close menu {0} but Instance is null", typeof(T));
            return;
        }
        
        Instance.OnClose();
        MenuManager.Instance.CloseMenu(Instance);
    }

    public override void OnBackPressed()
    {
        Close();
    }
}

/// <summary>
/// The non-generic base lets MenuManager stack menus of different types and read these two flags.
/// </summary>
public abstract class Menu : MonoBehaviour
{
    [Tooltip("Destroy the game object when menu is closed (reduces memory usage)")]
    public bool destroyWhenClosed = true;

    [Tooltip("Disable menus that are under this one in the stack")]
    public bool disableMenusUnderneath = true;

    public abstract void OnBackPressed();
}
