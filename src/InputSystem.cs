/*
 * Tracks whether the player uses keyboard and mouse or a controller through Rewired player 0,
 * saves that choice and the controller's hardware GUID in PlayerPrefs, and sets cursor lock and
 * visibility every frame. Awake finds or creates the Rewired input manager and UI input module,
 * then restores the saved mode and style. Update watches the last active controller and, on a
 * button press after a type change, calls UpdateControllerType, which saves the mode, picks a
 * ControllerStyle and raises controllerTypeChangedEvent. Listeners then read
 * currentControllerStyle or call GetControllerSprite.
 */
using UnityEngine;
using Rewired;
using Rewired.Integration.UnityUI;
using TMPro;
using AK.Wwise;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class InputSystem : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last InputSystem to wake replaces any earlier one.
    /// </summary>
    public static InputSystem instance;

    public Rewired.Integration.UnityUI.RewiredStandaloneInputModule rewiredEventSystemPrefab;
    RewiredStandaloneInputModule rewiredEventSystem;
    public Rewired.InputManager rewiredInputManagerPrefab;
    Rewired.InputManager rewiredInputManager;

    public ControllerDataSO controllerData;

    public bool usingController;

    public ControllerStyle currentControllerStyle;


    /// <summary>
    /// Type that last caused a mode decision; Update compares it with controllerType so a change is
    /// handled once, not on every press.
    /// </summary>
    Rewired.ControllerType lastControllerType;

    /// <summary>
    /// lockCursor is what Update applies, while lockCursorTarget holds the LockCursor request and
    /// only counts while keyboard or mouse is active.
    /// </summary>
    bool lockCursor = false; // Locks cursors for okay if mouse is in screen || using controller
    bool lockCursorTarget = false; // don't lockcursor if mouse is not in screen

    /// <summary>
    /// Created in Awake, so listeners must subscribe in Start or later; only UpdateControllerType
    /// raises it.
    /// </summary>
    public UnityEvent controllerTypeChangedEvent { get; private set; }
    public Rewired.Player playerRewired { get; private set; }
    public Rewired.Controller controller { get; private set; }
    public Rewired.Joystick joystick { get; private set; }
    public Rewired.ControllerType controllerType { get; private set; }

    [Header("Debug")]
    public bool debugFreeMouse;     // Should be false when actual game starts, it doesn't help when player can't move last mouse, we do not want last mouse lock device

    [Header("Doesn't belong here, but only script that is in every scene")]
    public TMP_FontAsset fallbackFont;
    public TMP_FontAsset fallbackFontShadowed;

    void Awake()
    {
        instance = this;

        // Reuses a Rewired InputManager already in the scene and instantiates the prefab only when
        // none is found.
        rewiredInputManager = FindObjectOfType<Rewired.InputManager>();
        if (rewiredInputManager == null)
        {
            rewiredInputManager = Instantiate(rewiredInputManagerPrefab);
        }
        rewiredEventSystem = FindObjectOfType<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
        if (rewiredEventSystem == null)
        {
            rewiredEventSystem = Instantiate(rewiredEventSystemPrefab);
        }
        // The UI module is pointed at whichever manager was found or created, so UI navigation
        // reads the same Rewired setup.
        rewiredEventSystem.RewiredInputManager = rewiredInputManager;

        // Init
        playerRewired = ReInput.players.GetPlayer(0);

        controllerTypeChangedEvent = new UnityEvent();
        // A stored 1 means controller; a missing key (default 0) or any other value means
        // keyboard.
        if (PlayerPrefs.GetInt("UsingController", 0) == 1)
        {
            print("Using controller");
            controllerType = ControllerType.Joystick;
            lastControllerType = ControllerType.Joystick;
            usingController = true;

            // The saved GUID picks the style through the string overload; the joystick property
            // stays unset until UpdateControllerType runs.
            string guid = PlayerPrefs.GetString("Controller", "00000000-0000-0000-0000-000000000000");
            currentControllerStyle = GetControllerStyle(guid);
        }
        else
        {
            print("Using keyboard");
            controllerType = ControllerType.Keyboard;
            lastControllerType = ControllerType.Keyboard;
            usingController = false;
        }
        

    }

    string sceneName;
    void Start()
    {
        sceneName = SceneManager.GetActiveScene().name;

        // Scenes named with a leading underscore free the mouse whenever no game-state singleton
        // is present.
        if (sceneName.StartsWith("_"))
            debugFreeMouse = true;
    }

    void Update()
    {
        // A button press, or look input whose horizontal plus vertical sum rounds to a nonzero
        // integer, refreshes the active controller. Example: 0.3 + 0.3 = 0.6 rounds to 1 and
        // counts; 0.2 + 0.2 = 0.4 rounds to 0 and is ignored, as is 0.8 + -0.8 = 0.
        if (playerRewired.GetAnyButtonDown() || Mathf.RoundToInt(playerRewired.GetAxis("Look Horizontal") + playerRewired.GetAxis("Look Vertical")) != 0) 
        {
            controller = ReInput.controllers.GetLastActiveController();
            controllerType = controller.type;
        }

        // When any of these singletons exists the cursor follows the active device; otherwise it
        // depends only on debugFreeMouse.
        if (GameManager.instance || MainMenu.Instance || MissionReportCanvas.instance || CreditsScroller.instance)
        {
            // We are in the game
            
            if (controllerType == ControllerType.Keyboard || controllerType == ControllerType.Mouse)
            {
                // Use mouse
                lockCursor = lockCursorTarget;
            }
            else
                lockCursor = true;
            
            // Inside this branch, keyboard or mouse follows the last LockCursor request, and every
            // other controller type locks and hides the cursor.
            Cursor.lockState = lockCursor ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !lockCursor;
        }
        else
        {
            // We're not in the game
            if (debugFreeMouse)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        // Player started input and controller changed from last time, we can change controller type
        if (playerRewired.GetAnyButtonDown() && lastControllerType != controllerType)
        {
            // Recorded first so repeated presses on the same device do nothing. Keyboard and Mouse
            // form one mode and Joystick and Custom the other, so moving within a group only
            // updates lastControllerType.
            lastControllerType = controllerType;

            switch (controllerType)
            {
                case ControllerType.Keyboard:
                case ControllerType.Mouse:
                    if (usingController)
                    {
                        UpdateControllerType(false);
                    }
                    break;
                case ControllerType.Joystick:
                case ControllerType.Custom:
                    if (usingController == false)
                    {
                        // Using keyboard before
                        UpdateControllerType(true);
                    }
                    break;
            }
        }

    }

    /// <summary>
    /// Only stores the request; Update applies it on the next frame, and only while keyboard or
    /// mouse is active and a game-state singleton exists.
    /// </summary>
    public void LockCursor(bool locked)
    {
        lockCursorTarget = locked;
    }

    /// <summary>
    /// The parameter shadows the field, hence this.usingController. A Joystick gets its style from
    /// its GUID; Custom falls to the else branch and gets the Keyboard style. Listeners are
    /// notified last so they read the new style.
    /// </summary>
    void UpdateControllerType(bool usingController)
    {
        this.usingController = usingController;
        PlayerPrefs.SetInt("UsingController", usingController ? 1 : 0);

        // Change icons
        if (controllerType == ControllerType.Joystick)
        {
            // Takes the first joystick assigned to player 0, which need not be the last active
            // one; its GUID is saved so Awake can restore the style on the next launch.
            joystick = playerRewired.controllers.Joysticks[0];
            print("Controller GUID: " + joystick.hardwareTypeGuid);
            PlayerPrefs.SetString("Controller", joystick.hardwareTypeGuid.ToString());
            currentControllerStyle = GetControllerStyle();
        }
        else
            currentControllerStyle = ControllerStyle.Keyboard;

        controllerTypeChangedEvent.Invoke();
    }

    /// <summary>
    /// Compares the current joystick's GUID with controllerData entries; the first match wins and
    /// an unknown controller falls back to ControllerStyle.Xbox.
    /// </summary>
    ControllerStyle GetControllerStyle()
    {
        foreach (ControllerData data in controllerData.controllers)
        {
            if (data.guid == joystick.hardwareTypeGuid.ToString())
            {
                // Match
                return data.controllerStyle;
            }
        }

        // Nothing found, return Xbox
        return ControllerStyle.Xbox;
    }
    /// <summary>
    /// Same lookup for a GUID read from PlayerPrefs, used in Awake before any joystick is known.
    /// </summary>
    ControllerStyle GetControllerStyle(string guid)
    {
        foreach (ControllerData data in controllerData.controllers)
        {
            if (data.guid == guid)
            {
                // Match
                return data.controllerStyle;
            }
        }

        // Nothing found, return Xbox
        return ControllerStyle.Xbox;
    }

    /// <summary>
    /// Returns the sprite of the first icon entry that matches the action and has a sprite for the
    /// current style; if that entry lacks the style, later entries for the same action are still
    /// searched. Logs an error and returns null when nothing matches, which GetKeyPromptIcon treats
    /// as keeping the old sprite.
    /// </summary>
    public Sprite GetControllerSprite(InputAction action)
    {
        foreach (ControllerIcon icon in controllerData.icons)
        {
            if (icon.action == action)
            {
                foreach (ControllerSprite s in icon.sprites)
                {
                    if (s.controllerStyle == InputSystem.instance.currentControllerStyle)
                    {
                        // Found the action icon
                        return s.sprite;
                    }
                }
            }
        }

        Debug.LogError("Sprite for " + action.ToString() + " | Controller: " + currentControllerStyle.ToString() + " not found!");
        return null;
    }

}
