/// <summary>
/// Contract for objects that react to a shrink ray hit through one parameterless callback.
/// </summary>
public interface IShrinkable
{
    void OnWasHitWithShrinkRay();
}
