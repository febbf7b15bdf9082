/*
 * Serializable pair of ints that JsonUtility and the inspector can store.
 */
using System;

[Serializable]
public class Vector2Int
{
    public int x;
    public int y;
}
