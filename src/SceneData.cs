/*
 * Per-scene settings: display name, enum and exact scene name, normal and shrunken post-process
 * profiles, normal and alerted music, and a target time.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[System.Serializable]
public struct SceneData
{
	public string name;
	public SceneNameAsEnum sceneNameAsEnum;
	public string sceneExactNameAsString;

	public PostProcessProfile normalPostProcessingProfile;
	public PostProcessProfile shrunkenPostProcessingProfile;

	public AudioClip normalMusic, alertedMusic;

	public float targetTime;
}
