/*
 * Runs the collectibles codex menu, in which each CodexButton reports itself here when selected
 * and asks for its page, and only one page's details panel is shown at a time. Awake registers the
 * static instance and starts on the first page. Start fills the counter, shows that page and swaps
 * in unlocked sprites. Update keeps a codex button focused.
 */
using Sirenix.OdinInspector;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CodexPage
{
    public HiddenCollectible name;
    public GameObject detailsPanel;
    public Image image;
    public Sprite unlockedImage;
}

public class Codex : SimpleMenu<Codex>
{
    public static Codex instance;

    public CodexButton defaultSelectable;
    [ReadOnly]
    public CodexButton lastSelected;
    public CodexButton[] codexButtons;

    [ReadOnly]
    public CodexPage currentPage;
    public CodexPage[] codexPages;

    public TextMeshProUGUI collectiblesText;

    private Quaternion modelDefaultRot;

    protected override void Awake()
    {
        instance = this;

        base.Awake();

        // With no pages there is nothing to show or hide, so the component disables itself and
        // Start and Update do not run while it stays disabled.
        if (codexPages.Length == 0)
        {
            enabled = false;
            Debug.LogError("Missing reference to codex pages!");
            return;
        }

        currentPage = codexPages[0];
    }

    private void Start()
    {
        int totalCollectibles = Enum.GetNames(typeof(HiddenCollectible)).Length;
        int unlockedCollectibles = CollectibleSerialization.CountUnlockedCollectibles();
        collectiblesText.text = unlockedCollectibles.ToString() + "/" + totalCollectibles.ToString();

        // We show the default one and will hide it once actually changing to another page
        currentPage.detailsPanel.SetActive(true);

        foreach (CodexPage page in codexPages)
        {
            // A page keeps its locked sprite unless the save data marks that collectible unlocked.
            if (CollectibleSerialization.CheckIfCollectibleUnlocked(page.name))
            {
                page.image.sprite = page.unlockedImage;
            }
        }

        defaultSelectable.Select();
    }

    void Update()
    {
        KeepAButtonSelected();
    }

    void KeepAButtonSelected()
    {
        // Only if none of the codex buttons reports IsSelected is focus returned to the button
        // last recorded by ButtonSelected.
        foreach (CodexButton btn in codexButtons)
        {
            if(btn.IsSelected)
            {
                return;
            }
        }

        lastSelected.Select();
    }

    public void ChangeCodexPage(HiddenCollectible codexPageName)
    {
        CodexPage page = null;
        // The loop has no break, so with duplicate names the last matching page wins; an unknown
        // name or the current page leaves the display unchanged.
        foreach (CodexPage codexPage in codexPages)
        {
            if(codexPage.name != codexPageName)
            {
                continue;
            }
            page = codexPage;
        }

        if (page == null)
        {
            return;
        }

        if (page == currentPage)
        {
            return;
        }

        // The old panel is hidden before switching so that only the new page's details stay
        // visible.
        currentPage.detailsPanel.SetActive(false);

        currentPage = page;

        currentPage.detailsPanel.SetActive(true);
    }

    protected override void OnOpen()
    {
        defaultSelectable.Select();
    }

    public override void OnBackPressed()
    {
        Debug.Log("CodexMenu back pressed");
        if (MainMenu.Instance)
        {
            MainMenu.Instance.SelectDefault();
        }
        if (Menu<PauseMenu>.Instance)
        {
            Menu<PauseMenu>.Instance.SelectDefault();
        }
        SimpleMenu<Codex>.Hide();
    }

    public void ButtonSelected(CodexButton btn)
    {
        lastSelected = btn;
    }
}
