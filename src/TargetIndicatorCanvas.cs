/*
 * Indicator canvas that registers its static instance and caches its Canvas for TargetIndicator to
 * find.
 */
using UnityEngine;

public class TargetIndicatorCanvas : HUDBase {
	public static TargetIndicatorCanvas instance;
	[System.NonSerialized]
	public Canvas canvas;

	protected override void Awake() {
		base.Awake();
		instance = this;
		canvas = GetComponent<Canvas>();
	}
}
