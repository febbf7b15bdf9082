/*
 * Flat serializable options bundle: input and view values, resolution, display mode, vsync, detail
 * level and five volumes.
 */
using System;

[Serializable]
public struct OptionsSimpleData
{
	public float mouseSensitivity, fieldOfView;
	public int resolutionWidth, resolutionHeight, displayMode;
	public bool vsync;
	public int detailLevel;
	public float masterVolume, musicVolume, soundEffectsVolume, dialogueVolume, randomBanterVolume;
}
