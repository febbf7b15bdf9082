using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
    public float time;

    // Start is called before the first frame update
    void Start()
    {
        // Counted from Start. A time of 0 destroys at the end of this frame.
        Destroy(gameObject, time);
    }
}
