/*
 * Publishes the canvas that EnemyStatusIndicator parents its icons to, as a static instance
 * together with its Canvas component.
 */
using UnityEngine;

public class EnemyStatusIndicatorCanvas : HUDBase
{
    public static EnemyStatusIndicatorCanvas instance;
    [System.NonSerialized]
    public Canvas canvas;

    protected override void Awake()
    {
        base.Awake();
		instance = this;
        // Expects a Canvas on the same GameObject, otherwise this is null.
        canvas = GetComponent<Canvas>();
    }
}
