// The example host's scene registry: what Unity's build settings and scene files would hold.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        public const string Menu = "MenuScene";
        public const string Loading = "LoadingScreenScene";
        public const string NewGame = "NewGameScene";
        public const string Level = "TrainScene";
        public const string Credits = "MenuCreditsScene";
        public const string Report = "MissionReportScene";

        /// <summary>Registers the scenes and the Resources assets, as a build of the game holds them.</summary>
        public static void Register()
        {
            Assets.Register();
            SceneManager.RegisterScene(Menu, MenuScene.Build);
            SceneManager.RegisterScene(Loading, MenuScene.BuildLoading);
            SceneManager.RegisterScene(NewGame, MenuScene.BuildNewGame);
            SceneManager.RegisterScene(Level, LevelScene.Build);
            SceneManager.RegisterScene(Credits, MenuScene.BuildCredits);
            SceneManager.RegisterScene(Report, ReportScene.Build);
        }

        /// <summary>Clicks the active, interactable button of that name; false when there is none.</summary>
        public static bool Click(string buttonName)
        {
            Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == buttonName && b.IsInteractable());
            if (button == null) return false;
            // As a mouse click: the pointer enters, presses (which selects the button), releases and clicks.
            var pointer = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button.gameObject, pointer, ExecuteEvents.pointerClickHandler);
            return true;
        }

        /// <summary>Presses a Rewired action for one frame.</summary>
        public static void Press(string action) => Rewired.ReInput.PressButton(action);
    }
}
