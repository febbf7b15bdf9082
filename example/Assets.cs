// The example host's assets: what the game's Resources folders hold, registered by path.
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;

namespace Example
{
    /// <summary>
    /// Fixed data for the example's assets. Tutorials is handed to the tutorial asset as is, while
    /// TrainObjectives is only read to build new Objective entries.
    /// </summary>
    public static class Assets
    {
        /// <summary>The tutorial ids TutorialData lists (TutorialTrigger.tutorialId must be one of them).</summary>
        public static readonly string[] Tutorials = { "Movement", "Crouch", "Interact", "Pickup", "Equip", "ShrinkRay" };

        /// <summary>The objectives of the example's level, in the order TrainManager hands them on.</summary>
        public static readonly string[] TrainObjectives =
        {
            "train.grab_bananas", "train.get_past_first_guard", "train.grab_airbag_mines", "train.get_past_second_guard",
            "train.grab_teleporter", "train.get_past_third_guard", "train.grab_shrinkray", "train.escape_the_cabin",
            "train.go_to_eavesdrop_position", "train.eavesdrop", "train.hide",
        };

        /// <summary>
        /// Each call creates four new asset instances and registers each one under the same name it
        /// was given as its asset name.
        /// </summary>
        public static void Register()
        {
            var sceneData = ScriptableObject.CreateInstance<SceneDataSO>();
            sceneData.name = "SceneData";
            // The levels in play order; the example builds the first one, the second is where it leads.
            sceneData.sceneData = new[]
            {
                Level("Train", SceneNameAsEnum.Train, Scenes.Level, 600f),
                Level("Office", SceneNameAsEnum.Office, "OfficeScene", 900f),
            };
            Resources.Register("SceneData", sceneData);

            var objectives = ScriptableObject.CreateInstance<ObjectiveDataSO>();
            objectives.name = "ObjectiveData";
            objectives.objectiveData = new[]
            {
                new ObjectiveData
                {
                    // The only entry is for the level scene. Its objectives follow TrainObjectives
                    // in the same order, and three of the eleven (escape_the_cabin, eavesdrop and
                    // hide) are flagged to show on the mission report.
                    sceneName = Scenes.Level,
                    objectives = TrainObjectives.Select(id => new Objective
                    {
                        id = id,
                        showOnMissionReport = id == "train.escape_the_cabin" || id == "train.eavesdrop" || id == "train.hide",
                    }).ToArray(),
                },
            };
            Resources.Register("ObjectiveData", objectives);

            var tutorials = ScriptableObject.CreateInstance<TutorialDataSO>();
            tutorials.name = "TutorialData";
            // The asset holds the same array object as Assets.Tutorials, so a change made through
            // either one shows in the other.
            tutorials.tutorials = Tutorials;
            Resources.Register("TutorialData", tutorials);

            Resources.Register("AudioMixer", new AudioMixer { name = "AudioMixer" });
        }

        /// <summary>
        /// Every name is derived from the level name: "Train" gets the profiles "Train Normal" and
        /// "Train Shrunken" and the clips "Train Music" and "Train Alerted Music". The clips are
        /// non-streamed stereo at 44100 Hz. 44100 * 120 samples per channel gives 120 seconds of
        /// normal music, and 44100 * 60 gives 60 seconds of alerted music.
        /// </summary>
        static SceneData Level(string name, SceneNameAsEnum id, string sceneName, float targetTime) => new SceneData
        {
            name = name,
            sceneNameAsEnum = id,
            sceneExactNameAsString = sceneName,
            normalPostProcessingProfile = Profile(name + " Normal"),
            shrunkenPostProcessingProfile = Profile(name + " Shrunken"),
            normalMusic = AudioClip.Create(name + " Music", 44100 * 120, 2, 44100, false),
            alertedMusic = AudioClip.Create(name + " Alerted Music", 44100 * 60, 2, 44100, false),
            targetTime = targetTime,
        };

        /// <summary>
        /// Returns a new profile with Vignette, Bloom and AmbientOcclusion settings added, in that
        /// order. The shrunken and normal profiles of each level are separate instances built the
        /// same way.
        /// </summary>
        internal static PostProcessProfile Profile(string name)
        {
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.name = name;
            profile.AddSettings<Vignette>();
            profile.AddSettings<Bloom>();
            profile.AddSettings<AmbientOcclusion>();
            return profile;
        }
    }
}
