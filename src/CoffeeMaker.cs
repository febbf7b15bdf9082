/*
 * Marks a coffee machine as spiked; nothing here clears the flag again.
 */
using UnityEngine;

public class CoffeeMaker : MonoBehaviour
{
    public bool HasLaxative { get; private set; }

    public void AddLaxative()
    {
        HasLaxative = true;
    }
}
