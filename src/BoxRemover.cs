/*
 * Destroys objects entering the trigger whose name begins with StorageCrate; every other object is
 * left alone.
 */
using UnityEngine;

public class BoxRemover : MonoBehaviour {

	public void OnTriggerEnter(Collider other)
    {
        if (other.name.StartsWith("StorageCrate"))
        {
            Destroy(other.gameObject);
        }
    }
}
