/*
 * Serializable pairing of a checkpoint transform with a flag that starts false.
 */
using System;
using UnityEngine;

[Serializable]
public class SlavdaCheckpoints
{
    public Transform checkpoint;
    public bool triggered = false;
}
