/*
 * Three difficulty levels, serializable so they can be stored in Unity-serialized data.
 */
using System;

[Serializable]
public enum Difficulty
{
    Easy,
    Normal,
    Hard
}
