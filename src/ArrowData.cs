/*
 * Pairs a sprite with a 2D start position in a serializable struct, so Unity can store and edit it
 * as a field.
 */
using System;
using UnityEngine;

[Serializable]
public struct ArrowData
{
    public Sprite sprite;
    public Vector2 startPos;
}
