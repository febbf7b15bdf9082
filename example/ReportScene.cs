// The example host's mission report scene, "MissionReportScene", that a level's end loads: the MissionReportCanvas
// with its texts, objective rows, ghost and pacifist marks and the Continue, Restart and Menu buttons.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Menus;

namespace Example
{
    public static class ReportScene
    {
        /// <summary>How many completed objectives the report has rows for.</summary>
        public const int ObjectiveRows = 5;

        public static void Build()
        {
            CreateInputSystem();
            GameObject root = Node("MissionReportCanvas", null, typeof(RectTransform), typeof(Canvas));
            Transform t = root.transform;
            Image background = Add<Image>("Background", t);
            LocalizeTextMeshProText preTitle = Localized("Level Pre Title", t), title = Localized("Level Title", t);
            var holders = new GameObject[ObjectiveRows];
            var titles = new LocalizeTextMeshProText[ObjectiveRows];
            var descriptions = new LocalizeTextMeshProText[ObjectiveRows];
            for (int i = 0; i < ObjectiveRows; i++)
            {
                holders[i] = Node("Objective " + i, t);
                titles[i] = Localized("Title", holders[i].transform);
                descriptions[i] = Localized("Description", holders[i].transform);
            }
            TMP_Text rank = Text("Spy Score Rank", t);
            LocalizeTextMeshProText rankDescription = Localized("Spy Score Description", t);

            // The report starts after its texts, which leave their keys to it; it fills them in and quotes the title.
            MissionReportCanvas report = root.AddComponent<MissionReportCanvas>();
            report.backgroundImage = background;
            report.scenesToImages = new[]
            {
                new MissionReportCanvas.SceneNameToBackgroundImage { sceneName = Scenes.Level, image = new Sprite { name = "Train Report" } },
            };
            report.levelPreTitle = preTitle;
            report.levelTitle = title;
            report.objectiveHolders = holders;
            report.objectiveTitles = titles;
            report.objectiveDescriptions = descriptions;
            report.spyScoreRank = rank;
            report.spyScoreDescription = rankDescription;
            report.time = Text("Time", t);
            report.alarms = Text("Alarms", t);
            report.kills = Text("Kills", t);
            report.retries = Text("Retries", t);
            report.ghostSuccess = Node("Ghost Success", t);
            report.ghostFail = Node("Ghost Fail", t);
            report.pacifistSuccess = Node("Pacifist Success", t);
            report.pacifistFail = Node("Pacifist Fail", t);

            report.defaultSelectable = Button("Continue", t, report.Continue);
            Button("Restart", t, report.RestartLevel);
            Button("Back To Menu", t, report.BackToMenu);
        }

        /// <summary>A text whose key the report sets when it fills itself in.</summary>
        static LocalizeTextMeshProText Localized(string name, Transform parent)
            => Text(name, parent).gameObject.AddComponent<LocalizeTextMeshProText>();
    }
}
