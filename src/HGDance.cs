/*
 * Runs a four-lane rhythm minigame. Arrows taken from a fixed pool spawn every spawnFreq seconds
 * in a random lane, fall at moveSpeed, and return to the pool once they drop below despawnHeight.
 * A key press grades the front arrow of its lane by that arrow's distance from local height 0 and
 * shows a coloured result sprite. A hit also removes the arrow and earns letters. Earned letters
 * are revealed one per frame from the text cached off the screen field, and the hack completes
 * once all of it is shown; the remaining arrows then fade out before the object hides.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Arrows
{
    public readonly Transform transform;
    public readonly SpriteRenderer spriteRend;

    public Arrows(Transform _transform, SpriteRenderer _spriteRend)
    {
        transform = _transform;
        spriteRend = _spriteRend;
    }
}

[System.Serializable]
public class ResultSprites
{
    public SpriteRenderer[] resultSprite;
}

public class HGDance : HackingGame
{
    /// <summary>
    /// Idle arrows wait here, parked at disabledPos. Only poolSize arrows ever exist.
    /// </summary>
    readonly Queue<Arrows> arrowPool = new Queue<Arrows>();
    public ArrowData[] arrowData;// spawning info
    /// <summary>
    /// There is one list per lane: 0 left, 1 up, 2 down, 3 right. New arrows are appended, so index
    /// 0 is the oldest arrow in the lane, which has fallen furthest.
    /// </summary>
    readonly List<Arrows>[] arrowsActive = new List<Arrows>[4];

    readonly Vector3 disabledPos = new Vector3(0, -100, 0);

    public float moveSpeed;
    public float spawnFreq;
    float timer;

    public float despawnHeight;

    public int poolSize;
    public GameObject arrowPrefab;

    Arrows newArrow;

    [SerializeField] ResultSprites[] resultSprites;
    /// <summary>
    /// Per lane, this is the index of the next result sprite to reuse.
    /// </summary>
    readonly int[] rsCounter = new int[4]; // 0, 1, 2, 3

    public List<SpriteRenderer> slots;

    /// <summary>
    /// Letters earned by hits but not yet revealed; Hack spends one per frame.
    /// </summary>
    int addLetters;



    [SerializeField]
    TextMeshProUGUI screenTextField;
    string screenText;
    int stringIndex;

    [SerializeField] Transform arrowParent;

    [Header("Scoring")]
    // perfect
    public float perfectDist;
    public int perfectPoints;
    public Color perfectClr;
    // good
    public float goodDist;
    public int goodPoints;
    public Color goodClr;
    // poor
    public float poorDist;
    public int poorPoints;
    public Color poorClr;
    //fail
    public Color failClr;

    void Start()
    {
        hackable = GetComponentInParent<Hackable>();

        for (int i = 0; i < arrowsActive.Length; i++)
        {
            arrowsActive[i] = new List<Arrows>();
        }

        // All arrows are made up front. While the pool is empty, spawns are skipped and the timer
        // still resets, so those spawns are lost.
        for (int i = 0; i < poolSize; i++)
        {
            Transform arrow = Instantiate(arrowPrefab, arrowParent).transform;
            arrow.localPosition = disabledPos;
            arrowPool.Enqueue(new Arrows(arrow, arrow.GetComponent<SpriteRenderer>()));
        }

        gameObject.SetActive(false);
    }

    public override void Initialize()
    {
        base.Initialize();
        // The screen text field holds the full target text; it is cached on the first try and
        // revealed letter by letter as points come in, from the first letter on each try.
        if (screenText == null)
            screenText = screenTextField.text;
        screenTextField.text = string.Empty;
        stringIndex = addLetters = 0;
    }

    protected override void HackingCompleted()
    {
        base.HackingCompleted();
        StartCoroutine(FadeAway());
    }

    void Update()
    {
        if (hackingCompleted)
            return;

        timer += Time.deltaTime;

        // The timer is reset to 0 instead of reduced, so any time past spawnFreq is dropped and
        // spawns drift slightly later.
        if (timer > spawnFreq)
        {
            timer = 0;
            SpawnNewArrow();
        }


        float dist;
        // The else-if chain grades at most one lane per frame, with left checked first. Distance
        // is the absolute local y under arrowParent, so the thresholds must rise from perfect to
        // good to poor. For example, with 0.2, 0.5 and 1, a distance of 0.3 counts as Good. An
        // empty lane or a miss beyond poorDist shows Fail, earns nothing and removes no arrow.
        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            if (arrowsActive[0].Count > 0)
            {
                dist = Mathf.Abs(arrowsActive[0][0].transform.localPosition.y);

                if (dist < perfectDist)
                {
                    ShowResult(Result.Perfect, 0);
                    DoHacking(perfectPoints, 0, 0);
                }
                else if (dist < goodDist)
                {
                    ShowResult(Result.Good, 0);
                    DoHacking(goodPoints, 0, 0);
                }
                else if (dist < poorDist)
                {
                    ShowResult(Result.Poor, 0);
                    DoHacking(poorPoints, 0, 0);
                }
                else
                {
                    ShowResult(Result.Fail, 0);
                }
            }
            else
            {
                ShowResult(Result.Fail, 0);
            }

        }
        else if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
        {
            if (arrowsActive[1].Count > 0)
            {
                dist = Mathf.Abs(arrowsActive[1][0].transform.localPosition.y);

                if (dist < perfectDist)
                {
                    ShowResult(Result.Perfect, 1);
                    DoHacking(perfectPoints, 1, 0);
                }
                else if (dist < goodDist)
                {
                    ShowResult(Result.Good, 1);
                    DoHacking(goodPoints, 1, 0);
                }
                else if (dist < poorDist)
                {
                    ShowResult(Result.Poor, 1);
                    DoHacking(poorPoints, 1, 0);
                }
                else
                {
                    ShowResult(Result.Fail, 1);
                }
            }
            else
            {
                ShowResult(Result.Fail, 1);
            }

        }
        else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
        {
            if (arrowsActive[2].Count > 0)
            {
                dist = Mathf.Abs(arrowsActive[2][0].transform.localPosition.y);

                if (dist < perfectDist)
                {
                    ShowResult(Result.Perfect, 2);
                    DoHacking(perfectPoints, 2, 0);
                }
                else if (dist < goodDist)
                {
                    ShowResult(Result.Good, 2);
                    DoHacking(goodPoints, 2, 0);
                }
                else if (dist < poorDist)
                {
                    ShowResult(Result.Poor, 2);
                    DoHacking(poorPoints, 2, 0);
                }
                else
                {
                    ShowResult(Result.Fail, 2);
                }
            }
            else
            {
                ShowResult(Result.Fail, 2);
            }
        }
        else if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            if (arrowsActive[3].Count > 0)
            {
                dist = Mathf.Abs(arrowsActive[3][0].transform.localPosition.y);

                if (dist < perfectDist)
                {
                    ShowResult(Result.Perfect, 3);
                    DoHacking(perfectPoints, 3, 0);
                }
                else if (dist < goodDist)
                {
                    ShowResult(Result.Good, 3);
                    DoHacking(goodPoints, 3, 0);
                }
                else if (dist < poorDist)
                {
                    ShowResult(Result.Poor, 3);
                    DoHacking(poorPoints, 3, 0);
                }
                else
                {
                    ShowResult(Result.Fail, 3);
                }
            }
            else
            {
                ShowResult(Result.Fail, 3);
            }
        }

        MoveArrows();
        Hack();
    }

    /// <summary>
    /// At most one letter is revealed per frame, so a perfectPoints of 3 shows three letters over
    /// three frames. Once the text is full, Update stops calling this, so leftover addLetters never
    /// index past the end. An empty cached text completes on the first frame.
    /// </summary>
    void Hack()
    {
        if (addLetters > 0)
        {
            addLetters--;
            screenTextField.text += screenText[stringIndex++];
        }

        if (screenTextField.text.Length >= screenText.Length)
            HackingCompleted();
    }

    /// <summary>
    /// Each lane reuses a ring of five result slots, so every resultSprite array needs at least
    /// five entries; the sixth press reuses slot 0. ResultSlot.Init restarts that slot's
    /// grow-and-fade with the grade's colour.
    /// </summary>
    void ShowResult(Result result, int square)
    {
        resultSprites[square].resultSprite[rsCounter[square]].gameObject.SetActive(true);
        switch (result)
        {
            case Result.Perfect:
                resultSprites[square].resultSprite[rsCounter[square]].GetComponent<ResultSlot>().Init(perfectClr);
                break;
            case Result.Good:
                resultSprites[square].resultSprite[rsCounter[square]].GetComponent<ResultSlot>().Init(goodClr);
                break;
            case Result.Poor:
                resultSprites[square].resultSprite[rsCounter[square]].GetComponent<ResultSlot>().Init(poorClr);
                break;
            case Result.Fail:
                resultSprites[square].resultSprite[rsCounter[square]].GetComponent<ResultSlot>().Init(failClr);
                break;
        }

        rsCounter[square]++;
        if (rsCounter[square] >= 5)
        {
            rsCounter[square] = 0;
        }
    }

    void DoHacking(int points, int lane, int arrowIndex)
    {
        Hack(points);
        // Removes the front arrow of the lane (arrowIndex is always 0), which is the one scored.
        RemoveArrow(lane, arrowIndex);
    }

    public void Hack(int amount)
    {
        addLetters += amount;
    }

    /// <summary>
    /// The lane is chosen first, and arrowData[lane] supplies both the sprite and the start
    /// position, so arrowData needs four entries.
    /// </summary>
    void SpawnNewArrow()
    {
        if (arrowPool.Count == 0)
            return;

        int i = Random.Range(0, 4);
        newArrow = arrowPool.Dequeue();
        arrowsActive[i].Add(newArrow);
        newArrow.spriteRend.sprite = arrowData[i].sprite;
        newArrow.transform.localPosition = arrowData[i].startPos;
    }

    /// <summary>
    /// Translate defaults to the arrow's own axes, so each arrow falls along its local down.
    /// </summary>
    void MoveArrows()
    {
        foreach (List<Arrows> arrowList in arrowsActive)
        {
            foreach (Arrows arrow in arrowList)
            {
                arrow.transform.Translate(Vector3.down * moveSpeed * Time.deltaTime);
            }
        }

        for (int i = 0; i < arrowsActive.Length; i++)
        {
            for (int j = 0; j < arrowsActive[i].Count; j++)
            {
                if (arrowsActive[i][j].transform.localPosition.y < despawnHeight)
                {
                    arrowPool.Enqueue(arrowsActive[i][j]);
                    arrowsActive[i][j].transform.localPosition = disabledPos;
                    arrowsActive[i].Remove(arrowsActive[i][j]);
                }
            }
        }
    }

    /// <summary>
    /// List.Remove finds the arrow by reference and removes its first occurrence.
    /// </summary>
    void RemoveArrow(int lane, int arrowIndex)
    {
        arrowPool.Enqueue(arrowsActive[lane][arrowIndex]);
        arrowsActive[lane][arrowIndex].transform.localPosition = disabledPos;
        arrowsActive[lane].Remove(arrowsActive[lane][arrowIndex]);
    }

    /// <summary>
    /// Still-active arrow renderers join whatever slots already holds. Every renderer is then set
    /// to slots[0]'s colour each frame, so all of them take its RGB and lose one alpha per second
    /// together.
    /// </summary>
    IEnumerator FadeAway()
    {
        foreach (List<Arrows> arrowList in arrowsActive)
        {
            foreach (Arrows arrow in arrowList)
            {
                slots.Add(arrow.spriteRend);
            }
        }

        yield return null;

        Color clr = slots[0].color;

        while (clr.a > 0)
        {
            clr.a -= Time.deltaTime;

            if (clr.a < 0)
                clr.a = 0;

            foreach (SpriteRenderer rend in slots)
            {
                rend.color = clr;
            }

            yield return null;
        }

        gameObject.SetActive(false);
    }
}
