/*
 * Runs a keycard door. Initialize numbers the cubicles and spawns keycards in distinct random
 * cubicles. The first card is the only valid one: its ID becomes correctCode, and its cubicle's
 * label is appended to the hackable server's completion text. Interact uses the player's oldest
 * held card and opens the door when its ID matches. Trigger entry and exit show and hide the swipe
 * prompt, which appears only while the door is closed and the player holds a card.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwipeMachine : InteractableItem
{
    [System.NonSerialized] public string cubicleID;

    public Animator doors;
    public Hackable hackableServer;

    [Header("Colors")]
    [SerializeField] MeshRenderer mesh;
    [SerializeField] Material greenOn;
    [SerializeField] Material redOff;

    [Header("Screen")]
    public TMPro.TextMeshProUGUI screenText;
    public Color defaultColor;
    public string accessGrantedTxt;
    public Color accessGrantedClr;

    [Header("Initialize")]
    public List<Cubicle> cubicles;
    public GameObject accessCardPrefab;
    public Transform accessCardParent;

    [Header("Prompt")]
    [SerializeField] GameObject accessCardAnim;
    bool isOpen = false;

    [SerializeField] Transform swipeAnimStartPos;

    [Header("Swipe")]
    [SerializeField] float swipeDistance;
    [SerializeField] float swipeSpeed;
    public Transform keycard;

    [Header("Sound Effects")]
    public AudioSource audioSource;
    public AudioClip validKeyCardSound;
    public AudioClip invalidKeyCardSound;

    [Header("Settings")]
    public int correctCode = 6514;

    void Start()
    {
        Reset();
    }

    public void Initialize()
    {
        if (hackableServer == null)
            Debug.LogError("SwipeMachine missing link to the hackable server!");

        int keyCardCount = GameManager.instance.GetRandom(0, 3, 6);

        for (int i = 0; i < cubicles.Count; i++)
        {
            cubicles[i].SetNumber(i + 1);
        }

        // Each card removes its cubicle from cubicles, so no cubicle gets two cards and the list
        // no longer holds them afterwards. The chosen spawn position is also removed from its
        // cubicle.
        for (int i = 0; i < keyCardCount; i++)
        {
            Cubicle cubicle = cubicles[GameManager.instance.GetRandom(1, 0, cubicles.Count)];
            cubicles.Remove(cubicle);

            Transform spawnPos = cubicle.spawnPositions[GameManager.instance.GetRandom(2, 0, cubicle.spawnPositions.Count)];
            cubicle.spawnPositions.Remove(spawnPos);

            Keycard keycard = Instantiate(accessCardPrefab, spawnPos.position, spawnPos.rotation, accessCardParent).GetComponent<Keycard>();
            keycard.ID = GameManager.instance.GetRandom(3 + i, 1000, 9999);

            // Only the first card is valid. The others get random IDs drawn with the same bounds.
            if (i == 0)
            {
                keycard.isValid = true;
                keycard.ActivateObjectiveMarker();
                correctCode = keycard.ID;
                if (screenText)
                {
                    screenText.text = correctCode.ToString();
                    screenText.color = defaultColor;
                }
                if (cubicle.cubicleNumberText)
                {
                    cubicleID = cubicle.cubicleNumberText.text;
                    // Delayed past every Start, so the server's completion text exists, but not
                    // past the next frame, where a load replays the hack.
                    Invoke("AddCubicleIdToServer", 0f);
                    print("Correct Keycard [" + correctCode + "] spawned into cubicle " + cubicleID);
                }
            }
        }
    }

    void AddCubicleIdToServer()
    {
        if (hackableServer != null)
        {
            hackableServer.screenTextCompleted += cubicleID;
        }
    }

    /// <summary>
    /// This shows whatever correctCode holds at the time, so once Initialize has run, the screen
    /// shows the valid card's ID whichever runs first. Unity's editor also calls a method with this
    /// name when the component is reset.
    /// </summary>
    void Reset()
    {
        if (screenText)
        {
            screenText.text = correctCode.ToString();
            screenText.color = defaultColor;
        }

        EnablePrompt();
    }

    /// <summary>
    /// Only the oldest held keycard is tried and it is consumed whether it matches or not; a wrong
    /// one sounds invalid and the prompt returns for the cards still held.
    /// </summary>
    public void Interact()
    {
        if (Player.instance.keycards.Count == 0)
            return;

        DisablePrompt();

        int id = Player.instance.keycards[0];
        Player.instance.keycards.RemoveAt(0);

        if (id == correctCode)
            DoorUnlocked();
        else
        {
            audioSource.PlayOneShot(invalidKeyCardSound);
            EnablePrompt();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            EnablePrompt();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            DisablePrompt();
        }
    }

    /// <summary>
    /// The prompt needs the player, a closed door and at least one held card.
    /// </summary>
    void EnablePrompt()
    {
        if (!Player.instance)
            return;

        if (!isOpen)
        {
            if (Player.instance.keycards.Count > 0)
            {
                accessCardAnim.SetActive(true);
            }
        }
    }

    void DisablePrompt()
    {
        accessCardAnim.SetActive(false);
    }

    System.Collections.IEnumerator KeycardSwipe()
    {
        interactable = false;

        keycard.localPosition = Vector3.zero;

        while (keycard.localPosition.x < swipeDistance)
        {
            keycard.Translate(Vector3.right * swipeSpeed * Time.deltaTime);
            yield return null;
        }

        EnablePrompt();
        interactable = true;

        keycard.gameObject.SetActive(false);
    }

    /// <summary>
    /// isOpen keeps the prompt from returning. Renderer.materials returns a copy of the array, so
    /// it must be assigned back; the mesh needs at least three materials.
    /// </summary>
    [ObjectiveCompletionMethod("office.unlock_access_to_vault")]
    public void DoorUnlocked()
    {

        doors.Play("Open");
        isOpen = true;
        enabled = false;

        DisablePrompt();

        Material[] mats = mesh.materials;
        mats[2] = greenOn;
        mats[1] = redOff;
        mesh.materials = mats;

        screenText.text = accessGrantedTxt;
        screenText.color = accessGrantedClr;
        
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("office.unlock_access_to_vault", "office.enter_vault"));
    }
}
