// Stand-in for Rewired's ReInput, Player and controllers: the input device, driven by the host's hooks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

    public class Controller
    {
        public ControllerType type { get; }
        internal Controller(ControllerType type) { this.type = type; }
    }

    public class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; internal set; }
        internal Joystick(Guid hardwareTypeGuid) : base(ControllerType.Joystick) { this.hardwareTypeGuid = hardwareTypeGuid; }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
            public Player GetPlayer(int playerId)
            {
                if (!players.TryGetValue(playerId, out Player p)) players[playerId] = p = new Player();
                return p;
            }
        }

        public class ControllerHelper
        {
            internal readonly Controller keyboard = new Controller(ControllerType.Keyboard);
            internal readonly Controller mouse = new Controller(ControllerType.Mouse);
            internal Controller lastActive;
            internal ControllerHelper() { lastActive = keyboard; }
            public Controller GetLastActiveController() => lastActive;
        }

        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        // Host hook: presses a named action of player 0 for one frame: down and held in the frame that
        // first reads input after this call, up in the frame after.
        public static void PressButton(string action) => players.GetPlayer(0).Action(action).Press();

        // Host hook: holds a named action of player 0 down until ReleaseButton.
        public static void HoldButton(string action) => players.GetPlayer(0).Action(action).Hold();

        // Host hook: lets go of a held action of player 0 (up in the next frame that reads input).
        public static void ReleaseButton(string action) => players.GetPlayer(0).Action(action).Release();

        // Host hook: sets a named axis of player 0; it keeps the value until set again. A non-zero
        // value also holds the action as a button, zero releases it (as Rewired treats axes as buttons).
        public static void SetAxis(string action, float value) => players.GetPlayer(0).Action(action).SetAxis(value);

        // Host hook: makes the given device type the last active controller. Switching to Joystick
        // also assigns a joystick with the given hardware GUID to player 0 (once).
        public static void SetLastActiveController(ControllerType type, Guid hardwareTypeGuid = default)
        {
            switch (type)
            {
                case ControllerType.Keyboard: controllers.lastActive = controllers.keyboard; break;
                case ControllerType.Mouse: controllers.lastActive = controllers.mouse; break;
                default:
                    var joysticks = players.GetPlayer(0).controllers.joysticks;
                    Joystick joystick = joysticks.Find(j => j.hardwareTypeGuid == hardwareTypeGuid);
                    if (joystick == null) joysticks.Add(joystick = new Joystick(hardwareTypeGuid));
                    controllers.lastActive = joystick;
                    break;
            }
        }

        // Host hook: forgets all input state (players, pressed actions, axes, joysticks), e.g. between tests.
        public static void ResetInput()
        {
            players = new PlayerHelper();
            controllers = new ControllerHelper();
        }
    }

    public class Player
    {
        public class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            public IList<Joystick> Joysticks => joysticks;
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();
        readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();

        internal Player() { }

        internal ActionState Action(string name)
        {
            if (!actions.TryGetValue(name, out ActionState a)) actions[name] = a = new ActionState();
            return a;
        }

        // The first read of input in a frame fixes every pending press or release to that frame.
        ActionState Read(string name)
        {
            foreach (ActionState a in actions.Values) a.Resolve(Time.frameCount);
            return Action(name);
        }

        public bool GetButton(string actionName) => Read(actionName).IsHeld;
        public bool GetButtonDown(string actionName) => Read(actionName).downFrame == Time.frameCount;
        public bool GetButtonUp(string actionName) => Read(actionName).upFrame == Time.frameCount;
        public float GetAxis(string actionName) => Read(actionName).Value;
        public float GetAxisRaw(string actionName) => Read(actionName).Value;

        public bool GetAnyButtonDown()
        {
            foreach (ActionState a in actions.Values) a.Resolve(Time.frameCount);
            foreach (ActionState a in actions.Values) if (a.downFrame == Time.frameCount) return true;
            return false;
        }
    }

    // The state of one named action: a button that goes down and up in given frames, and an axis value.
    internal class ActionState
    {
        internal int downFrame = int.MinValue, upFrame = int.MinValue;
        bool downPending, upPending, held;
        float axis;

        internal bool IsHeld => held || upPending;
        internal float Value => axis != 0f ? axis : (IsHeld ? 1f : 0f);

        internal void Press()
        {
            downPending = true;
            upPending = true;
            held = false;
        }

        internal void Hold()
        {
            if (!IsHeld) downPending = true;
            upPending = false;
            held = true;
        }

        internal void Release()
        {
            if (!held) return;
            held = false;
            upPending = true;
        }

        internal void SetAxis(float value)
        {
            if (value != 0f && axis == 0f) Hold();
            else if (value == 0f && axis != 0f) Release();
            axis = value;
        }

        internal void Resolve(int frame)
        {
            // Frames counting from the start again (a fresh start of the engine) forget old presses.
            if (downFrame > frame) downFrame = int.MinValue;
            if (upFrame > frame) upFrame = int.MinValue;
            if (downPending) { downFrame = frame; downPending = false; }
            if (upPending && !held && frame > downFrame) { upFrame = frame; upPending = false; }
        }
    }
}
