/*
 * Serializable pair of a panel's RectTransform and Animator for inspector assignment.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemPanel {
    public RectTransform rect;
    public Animator animator;
}
