/*
 * Publishes the crosshair HUD as a static instance, so other scripts can reach its Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairCanvas : HUDBase
{
    public static CrosshairCanvas instance;

    public Image crosshair;

    protected override void Awake()
    {
        base.Awake();
		instance = this;
	}
}
