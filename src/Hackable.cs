/*
 * A terminal that the player hacks by inserting a floppy. InsertFloppy takes the player's first
 * floppy. "HACK" starts the minigame instantiated in Start, and any other floppy only plays the
 * insert animation and ejects after about a second. During the minigame the player is disabled and
 * the camera eases to hackingCamera. Completion, abort or failure eases it back, and failure
 * raises the alarm and then aborts. Until hacked, unless ignoreAlarms is set, an active alarm
 * shows the alarm panel and blocks interaction.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Hackable : InteractableItem
{
    [SerializeField] private bool noHackingGame;
    [SerializeField] private bool ignoreAlarms;
    
    [SerializeField] private Transform hackingCamera;
    [SerializeField] private TextMeshProUGUI screenTextField;
    [SerializeField] private GameObject screenTextAlarm;
    
    [System.NonSerialized] 
    public string screenTextCompleted;
    [SerializeField] private GameObject hackingGamePrefab;
    private HackingGame hackingGame;

    private bool hackingGoing;
    private bool serverHacked;

    private Animator animator;
    [SerializeField] private Transform floppyParent;

    public UnityEvent hackingCompletedEvent;

    private Vector3 playerCamOrigPos;
    private Quaternion playerCamOrigRot;

    private Vector3 refVelocity = Vector3.zero;
    private int cameraMoves;
    
    public string hackableObjectIdForSave;

    private bool alarm;

    private readonly WaitForSeconds wfs = new WaitForSeconds(1f);
    
    private bool floppyAlreadyIn;

    private bool playerCameraLerped;

    private void Start()
    {
        animator = GetComponent<Animator>();
        screenTextAlarm.SetActive(false);
        // The screen's authored text is saved and then cleared. PrintText types it back one
        // character at a time when the hack completes.
        screenTextCompleted = screenTextField.text;
        screenTextField.text = string.Empty;

        if (noHackingGame)
            return;
        
        if (hackingGamePrefab == null)
        {
            Debug.LogError(transform.name + " is missing hacking minigame!");
            // Disabling the component stops Update, so Back input and alarm swaps no longer run
            // for this terminal.
            enabled = false;
        }
        else
        {
            // The minigame is spawned as a child of the terminal. Its hackable field is set so its
            // results report back here.
            GameObject hgController = Instantiate(hackingGamePrefab, transform.position, transform.rotation, transform);
            hackingGame = hgController.GetComponent<HackingGame>();
            hackingGame.hackable = this;
        }
    }

    private void Update()
    {
        // Once hacked, the terminal ignores Back input and alarm changes for good.
        if (serverHacked)
            return;
        
        if (hackingGoing)
        {
            // The return below also skips the alarm check while a hack is running.
            if (InputSystem.instance.playerRewired.GetButtonDown("Back"))
            {
                HackingAborted();
            }

            return;
        }

        if (ignoreAlarms)
            return;
        
        //alarm check
        if (AIDirector.instance.AlarmSystem.AlarmActive && !alarm)
        {
            alarm = true;
            interactable = false;
            screenTextField.gameObject.SetActive(false);
            screenTextAlarm.SetActive(true);
        }
        
        else if (!AIDirector.instance.AlarmSystem.AlarmActive && alarm)
        {
            alarm = false;
            interactable = true;
            screenTextField.gameObject.SetActive(true);
            screenTextAlarm.SetActive(false);
        }
    }
    
    public void InsertFloppy()
    {
        // Inserting is refused while the alarm is active, unless the terminal ignores alarms.
        if (!ignoreAlarms && AIDirector.instance.AlarmSystem.AlarmActive)
            return;
        
        if (noHackingGame)
        {
            // playerCameraLerped is still false on this path, so completion skips the camera move
            // and only types out the text.
            HackingCompleted(false);
            return;
        }

        // A HACK floppy stays inserted after an abort or failure. Retrying restarts the minigame
        // without using another floppy.
        if (floppyAlreadyIn)
        {
            InitializeHackingGame();
            return;
        }
        
        if (Player.instance.floppies.Count <= 0)
            return;

        interactable = false;
        // Floppies are used from the front of the player's list.
        string floppy = Player.instance.floppies[0];
        Player.instance.floppies.RemoveAt(0);

        // GetComponentInChildren also searches the object itself, so with a Transform type this
        // finds and activates floppyParent's own GameObject.
        floppyParent.GetComponentInChildren<Transform>(true).gameObject.SetActive(true);
        animator.SetTrigger("InsertFloppy");

        if (floppy == "HACK")
        {
            floppyAlreadyIn = true;
            InitializeHackingGame();
        }
        else
        {
            // Any other floppy hacks nothing. interactable stays false until PrintFloppyText
            // ejects it.
            StartCoroutine(PrintFloppyText());
        }
    }

    private void InitializeHackingGame()
    {
        hackingGoing = true;
        screenTextAlarm.SetActive(false);

        // The weapon is put away before the camera moves. The return move in LerpCameraPosition
        // takes it out again.
        PlayerWeaponSystem.instance.Holster(true);
        
        StartCoroutine(LerpCameraPosition(hackingCamera.position, hackingCamera.rotation, true));
        // Completion and abort check this flag to decide whether to ease the camera back.
        playerCameraLerped = true;
        
        hackingGame.Initialize();
    }

    public void HackingCompleted(bool lerp = true)
    {
        Debug.Log("Hacking completed! - " + transform.name);
        hackingGoing = false;

        serverHacked = true;
        
        if (playerCameraLerped)
            StartCoroutine(LerpCameraPosition(playerCamOrigPos, playerCamOrigRot, false));
        
        playerCameraLerped = false;
        
        StartCoroutine(PrintText(screenTextCompleted));
        
        hackingCompletedEvent.Invoke();
    }

    public void HackingAborted()
    {
        hackingGoing = false;
        if (playerCameraLerped)
            StartCoroutine(LerpCameraPosition(playerCamOrigPos, playerCamOrigRot, false));
        
        playerCameraLerped = false;
        interactable = true;
        // interactable is turned back on so the player can retry, and floppyAlreadyIn keeps the
        // floppy counted as inserted.
        hackingGame.gameObject.SetActive(false);
    }

    public void HackingFailed()
    {
        hackingGoing = false;
        // Raises the alarm, then reuses the abort path for the camera and minigame teardown. Once
        // the alarm system reports active, the next Update turns interactable off again, unless
        // ignoreAlarms is set.
        AIDirector.instance.AlarmSystem.Alert();
        HackingAborted();
    }

    private IEnumerator LerpCameraPosition(Vector3 targetPos, Quaternion targetRot, bool hackingStart)
    {
        // A newer move (leaving the hack before the view reached the screen) takes over from this one.
        int move = ++cameraMoves;
        float rotStep = 0;
        Transform playerCamTransform = Player.instance.normalCamera.transform;

        if (hackingStart)
        {
            // Only a starting move records the camera pose, so every return goes back to the pose
            // saved at the most recent start.
            Player.instance.isDisabled = true;
            playerCamOrigPos = playerCamTransform.position;
            playerCamOrigRot = playerCamTransform.rotation;
        }

        // The move ends once the camera is within 0.001 units and 0.001 degrees of the target.
        while (Vector3.Distance(playerCamTransform.position, targetPos) > 0.001f || Quaternion.Angle(playerCamTransform.rotation, targetRot) > 0.001f)
        {
            // rotStep is the largest turn allowed per frame, and it grows by 3 degrees per second
            // of scaled time. After 0.5 s, a frame may turn up to 1.5 degrees. Position eases on
            // unscaled time with a 0.5 s smooth time, and refVelocity is shared between moves.
            rotStep += Time.deltaTime * 3f;
            
            playerCamTransform.position = Vector3.SmoothDamp(playerCamTransform.position, targetPos, ref refVelocity,
                0.5f, Mathf.Infinity, Time.unscaledDeltaTime);
            
            playerCamTransform.rotation = Quaternion.RotateTowards(playerCamTransform.rotation, targetRot, rotStep);
            yield return null;
            // This is checked after each yield, so an older move stops as soon as a newer one has
            // begun.
            if (move != cameraMoves) yield break;
        }
        
        //finish positioning as a stop gap
        playerCamTransform.position = Vector3.SmoothDamp(playerCamTransform.position, targetPos, ref refVelocity,
            0.5f, Mathf.Infinity, Time.unscaledDeltaTime);
        playerCamTransform.rotation = Quaternion.RotateTowards(playerCamTransform.rotation, targetRot, rotStep);

        // Only the return move gives control back to the player and takes the weapon out again.
        if (!hackingStart)
        {
            Player.instance.isDisabled = false;
            PlayerWeaponSystem.instance.Holster(false);
        }
    }

    private IEnumerator PrintText(string text)
    {
        screenTextField.text = string.Empty;
        int i = 0;
        // Types one character per frame. A 40-character text takes 40 frames, and an empty text
        // ends at once.
        while (screenTextField.text.Length != text.Length)
        {
            screenTextField.text += text[i];
            i++;
            yield return null;
        }
    }

    private IEnumerator PrintFloppyText()
    {
        // Waits one second and then one more frame before ejecting the floppy as not hacked, which
        // lets the player interact again.
        yield return wfs;
        
        yield return null;
        EjectFloppy(false);
    }

    private void EjectFloppy(bool wasHacked)
    {
        animator.SetTrigger("ResetFloppy");
        // After a hack, the terminal stays non-interactable.
        if (!wasHacked)
            interactable = true;
    }
}
