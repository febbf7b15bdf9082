using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "SceneData")]
public class SceneDataSO : ScriptableObject
{
    public SceneData[] sceneData;

    /// <summary>
    /// Falls back to the first entry when no name matches; an empty array throws.
    /// </summary>
    public SceneData GetSceneData(string exactSceneName)
    {
        foreach(var scene in sceneData)
        {
            if(scene.sceneExactNameAsString == exactSceneName)
            {
                return scene;
            }
        }

        return sceneData[0]; // when something wrong, at least give them the first scene's data
    }

    public string GetPreviousLevelName(string currentLevelName)
    {
        for(int i = 0; i < sceneData.Length; i++)
        {
            // found current scene, check if there is a previous one that is not empty
            if(sceneData[i].sceneExactNameAsString == currentLevelName && i > 0 && sceneData[i - 1].name.Length > 0)
            {
                return sceneData[i - 1].sceneExactNameAsString;
            }
        }

        return null; // not found
    }

    public string GetNextLevelName(string currentLevelName)
    {
        for (int i = 0; i < sceneData.Length; i++)
        {
            // found current scene, check if there is a next one that is not empty
            if (sceneData[i].sceneExactNameAsString == currentLevelName && i + 1 < sceneData.Length && sceneData[i + 1].name.Length > 0)
            {
                return sceneData[i + 1].sceneExactNameAsString;
            }
        }

        return null; // not found
    }
}
