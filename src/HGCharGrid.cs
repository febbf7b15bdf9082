/*
 * Runs a grid-clicking minigame. A random entry of passwords is shown as a row of answer
 * characters, and each character is hidden in its own random grid cell. The other cells show
 * letters from alphabet with the password's letters removed. Start builds everything once and
 * hides the object, and Initialize resets each try by unlocking the cells and shuffling their
 * screen slots. Each frame, every unlocked cell cycles between scrolling and stopping on its own
 * timer. ButtonClick locks a cell that belongs to an answer character, counts a mistake for any
 * other cell, and completes the hack once every character is solved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HGCharGrid : HackingGame
{
    [SerializeField]
    string alphabet;
    /// <summary>
    /// Filler letters are drawn only from here, so a scrolling cell never shows a password letter
    /// by chance. It starts null and is built in Start, so alphabet needs at least one letter that
    /// is not in the password.
    /// </summary>
    string usableAlphabet;
    [SerializeField]
    string[] passwords;
    string password;
    GridElement[] gridElements;
    float[] gridCharTimers;
    readonly List<AnswerElement> answerElements = new List<AnswerElement>();

    [SerializeField]
    Vector2Int answerGridSize;

	[Header("Settings")]
	[SerializeField] Color clrScroll;
	[SerializeField] Color clrStop;
    [SerializeField] Color clrLocked;
    [SerializeField] float stopDuration;
    [SerializeField] float scrollDuration;

    [Header("Prefabs")]
    [SerializeField] GameObject answerChar;
    [SerializeField] GameObject gridChar;

    [Header("UI Elements")]
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] RectTransform panelAnswer;
    [SerializeField] RectTransform panelGrid;
    [SerializeField] GameObject[] mistakeIcons;

    void Start ()
    {
        // A grid of fewer than four cells is raised to 4x1, so 1x3 becomes 4x1. The grid still
        // needs at least as many cells as the password has letters, because each letter takes a
        // distinct cell below.
        if (answerGridSize.x * answerGridSize.y < 4)
        {
            answerGridSize.x = 4;
            answerGridSize.y = 1;
        }

        gridElements = new GridElement[answerGridSize.x * answerGridSize.y];
        gridCharTimers = new float[gridElements.Length];

        password = passwords[UnityEngine.Random.Range(0, passwords.Length)];

        foreach (char letter in password)
        {
            GameObject newChar = Instantiate(answerChar, panelAnswer);
            AnswerElement answerElement = new AnswerElement(newChar.GetComponent<TMPro.TextMeshProUGUI>());

            answerElements.Add(answerElement);
            answerElement.SetCharacter(letter);
        }

        foreach (char letter in alphabet)
        {
            if (!password.Contains(letter))
                usableAlphabet += letter;

        }

        // Each character is 110 wide with a 10 gap between characters, so a 5-letter password
        // gives 5*110 + 4*10 = 590.
        panelAnswer.sizeDelta = new Vector2((password.Length * 110) + ((password.Length - 1) * 10), 110);

        for (int i = 0; i < gridElements.Length; i++)
        {
            GameObject newGridChar = Instantiate(gridChar, panelGrid);
            gridElements[i] = new GridElement(newGridChar.GetComponentInChildren<TMPro.TextMeshProUGUI>(), newGridChar.GetComponent<HGCharGrid_Button>(), usableAlphabet[UnityEngine.Random.Range(0, usableAlphabet.Length)]);
            gridElements[i].buttonScript.Initialize(i, this);
            // A random start between 0 and 10 seconds staggers the cells so they do not stop in
            // step.
            gridCharTimers[i] = UnityEngine.Random.value * 10;
        }

		List<GridElement> freeGridElements = new List<GridElement>();
		freeGridElements.AddRange(gridElements);

		// Each character takes a random cell and removes it from the free list, so even a repeated
		// letter gets its own cell. That cell's button id becomes the character's correct id.
		foreach (AnswerElement answerElement in answerElements)
        {
			int rnd = UnityEngine.Random.Range(0, freeGridElements.Count);
			GridElement gridElement = freeGridElements[rnd];
			freeGridElements.RemoveAt(rnd);
            answerElement.correctId = gridElement.buttonScript.id;
            gridElement.ChangeCharacter(answerElement.tmpText.text);
		}

        gameObject.SetActive(false);
    }

	public override void Initialize()
    {
        base.Initialize();

        gridElements[0].buttonScript.button.Select();

        foreach (GameObject mistakeIcon in mistakeIcons)
            mistakeIcon.SetActive(false);

		// Unparenting and reparenting in random order shuffles which screen slot each cell
		// occupies, while its id stays the same. Cells solved on an earlier try scroll again.
		foreach (GridElement gridElement in gridElements)
		{
			gridElement.transform.SetParent(null);
			gridElement.locked = false;
			gridElement.SetColor(clrScroll);
		}

		List<GridElement> freeGridElements = new List<GridElement>();
		freeGridElements.AddRange(gridElements);

        for (int i = 0; i < gridElements.Length; i++)
        {
			int rnd = UnityEngine.Random.Range(0, freeGridElements.Count);
			freeGridElements[rnd].transform.SetParent(panelGrid);
			freeGridElements.RemoveAt(rnd);
		}

		foreach (AnswerElement answerElement in answerElements)
        {
            answerElement.solved = false;
			answerElement.SetColor(clrStop);
		}

		canvasGroup.alpha = 1;
	}

    void Update ()
    {
        if (hackingCompleted)
            return;
        
        ScrollCharacters();

        ForceOneSelected();
    }

    void ScrollCharacters()
    {
        for (int i = 0; i < gridElements.Length; i++)
        {
            if (gridElements[i].locked)
                continue;
            
            gridCharTimers[i] -= Time.deltaTime;

            // With scrollDuration 2 and stopDuration 1, the timer wraps up by 3 once it drops
            // below 0. While it is above 1, the cell shows a new random letter every frame; during
            // the last second it is coloured clrStop. Because the start value can be up to 10, the
            // first scroll phase can run far longer than scrollDuration.
            if (gridCharTimers[i] < 0f)
            {
                gridCharTimers[i] += scrollDuration + stopDuration;
                gridElements[i].SetColor(clrScroll);
            }
            else if (gridCharTimers[i] > stopDuration)
            {
                gridElements[i].SetCharacter(usableAlphabet[UnityEngine.Random.Range(0, usableAlphabet.Length)]);
            }
            else
            {
                gridElements[i].SetCharacter();
                gridElements[i].SetColor(clrStop);
            }
        }
    }

    /// <summary>
    /// If no grid button reports itself selected, the first cell is selected again, so a button
    /// always holds focus.
    /// </summary>
    void ForceOneSelected()
    {
        foreach (GridElement gridElement in gridElements)
        {
            if (gridElement.buttonScript.isSelected)
                return;
        }

        gridElements[0].buttonScript.button.Select();
    }

    void Mistake()
    {
        // Icons are lit in order, using the count from before this mistake. The third mistake
        // fails the hack.
        mistakeIcons[mistakes].SetActive(true);
        
        mistakes++;

        if (mistakes >= 3)
            HackingFailed();
    }

    protected override void HackingCompleted()
    {
        base.HackingCompleted();

        StartCoroutine(FadeAway());
    }

    public void ButtonClick(int btnId)
    {
        // Clicks during the fade after completion count for nothing.
        if (hackingCompleted)
            return;

        bool completed = true;
        bool onTargetHit = false;

        foreach (AnswerElement answerElement in answerElements)
        {
            // gridElements is indexed by the button id, so ids must match the indices passed to
            // Initialize in Start. Each cell belongs to at most one character, and clicking an
            // already solved cell matches again without costing a mistake.
            if (answerElement.correctId == btnId)
            {
                gridElements[btnId].locked = true;
                gridElements[btnId].SetCharacter();
                gridElements[btnId].SetColor(clrLocked);
                answerElement.SetColor(clrLocked);
                answerElement.solved = true;
                onTargetHit = true;
            }

            // This runs after the match check, so the click that solves the last character also
            // completes the hack.
            if (!answerElement.solved)
                completed = false;
        }

        if (!onTargetHit)
            Mistake();

        if (completed)
            HackingCompleted();
    }

    IEnumerator FadeAway()
    {
        // Alpha drops by one per second, so the fade from full lasts about a second before the
        // object hides.
        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
