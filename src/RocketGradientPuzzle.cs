using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rotating puzzle: each button turns its piece 60 degrees, and the puzzle is solved once every
/// piece's target rotation is 180.
/// </summary>
public class RocketGradientPuzzle : MonoBehaviour
{
    //Configurable by designers:
    [SerializeField] private float rotateSpeed = 5f;
    [SerializeField] private InteractableItem[] puzzleButtons;
    [SerializeField] private Transform[] puzzlePieces;
    [SerializeField] private float buttonResetTime;
    [SerializeField] float buttonPressAmount;
    [SerializeField] private AudioSource completeSoundAudioSource;
    [SerializeField] private AudioSource completeTurningOffSoundAudioSource;

    WaitForSeconds wfsButton;

    /// <summary>
    /// Starting angles leave out 180, so a new puzzle never begins with any single piece already
    /// solved.
    /// </summary>
    readonly int[] initialRotations = { 0, 60, 120, 240, 300 };

    /// <summary>
    /// Smoothed display angles that trail targetRotations; Update eases each entry toward its
    /// target.
    /// </summary>
    public float[] currentRotations;
    public int[] targetRotations;

    bool solved = false;

    private void Start()
    {
        RandomizePieceRotations();
        wfsButton = new WaitForSeconds(buttonResetTime);
    }

    //Randomize rotations
    private void RandomizePieceRotations()
    {
        // Both arrays are sized from puzzlePieces, so button ids must index pieces one-to-one.
        targetRotations = new int[puzzlePieces.Length];
        currentRotations = new float[puzzlePieces.Length];
        for (int i = 0; i < puzzlePieces.Length; i++)
        {
            //Choose random initial rotation from the list
            int randomRotation =
            initialRotations[Random.Range(0, initialRotations.Length)];
            puzzlePieces[i].localRotation.eulerAngles.Set(0, randomRotation, 0);
            //Set the target rotation
            targetRotations[i] = randomRotation;
            // Starting current equal to target means no piece animates on the first frame.
            currentRotations[i] = targetRotations[i];
        }
    }

    //Input
    public void PressButton(int id)
    {
        if (solved)
        {
            return;
        }
        // The button stays disabled until wfsButton elapses, which limits how fast the same piece
        // can be pressed; once the puzzle is solved it stays disabled.
        puzzleButtons[id].interactable = false;
        puzzleButtons[id].transform.Translate(buttonPressAmount, 0, 0);
        StartCoroutine(Wait(() =>
        {
            puzzleButtons[id].transform.Translate(-buttonPressAmount, 0, 0);
            puzzleButtons[id].interactable = !solved;
        }));


        // Targets step in 60 degree increments: 300 goes to 360, which wraps to 0.
        targetRotations[id] += 60;

        //Set new target rotation
        if (targetRotations[id] >= 360)
        {
            targetRotations[id] -= 360;
            // Shifting current by the same 360 keeps the lerp turning forward (e.g. 355 becomes -5
            // heading to 0) instead of spinning back the long way.
            currentRotations[id] -= 360;
        }

        CheckStatus();
    }

    /// <summary>
    /// Runs cb once wfsButton has elapsed.
    /// </summary>
    IEnumerator Wait(System.Action cb)
    {
        yield return wfsButton;
        cb.Invoke();
    }

    //Rotate
    private void Update()
    {
        for (int i = 0; i < puzzlePieces.Length; i++)
        {
            currentRotations[i] = Mathf.
            Lerp(currentRotations[i], targetRotations[i],
            Time.deltaTime * rotateSpeed);

            puzzlePieces[i].localEulerAngles = new Vector3(0, currentRotations[i],
            0);
        }
    }


    //Check final status of the pieces, if all are 180 then we've solved the puzzle!
    private void CheckStatus()
    {
        // Checks targets rather than current angles, so the puzzle counts as solved at the moment
        // of the press, before the pieces finish turning.
        foreach (int rotation in targetRotations)
        {
            if (rotation != 180)
            {
                return;
            }
        }

        print("RocketPuzzle1 completed!");
        solved = true;

        // Disable interactability
        foreach (InteractableItem item in puzzleButtons)
        {
            item.interactable = false;
        }

        //Turn on high pitch sound, turn off fans
        completeSoundAudioSource.Play();
        completeTurningOffSoundAudioSource.Play();
        RocketManager.instance.GradientPuzzleSolved();
    }
}
