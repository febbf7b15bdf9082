/*
 * Drives keyboard and gamepad navigation and auto-scrolling for the chapter list. Awake gives each
 * ChaptersButton its array index and a reference back to this object. ButtonSelected(id) points
 * the bottom buttons' up-navigation at that chapter and sets a scrollbar target, which Update
 * eases toward. Update also reselects the first chapter when a menu direction is pressed with
 * nothing selected, and does nothing while the difficulty menu is open.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Rewired.Utils;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class ChaptersMenuScroll : MonoBehaviour
{
    public ChaptersMenu chaptersMenu;
    
    public ChaptersButton[] chapterButtons;

    public Scrollbar scrollbar;

    public RectTransform masterChapterMenu;

    [Sirenix.OdinInspector.ReadOnly] public float scrollAmount;

    [Header("Navigation")] public ButtonWithSelectedData btnBack;
    public ButtonWithSelectedData btnStartChapter;
    public ButtonWithSelectedData btnSelectDifficulty;

    private float refVelocity;
    private float scrollbarTarget;

    public float randomNumberThatWorks = 600;

    [NonSerialized] public bool useMouse = true;

    private void Awake()
    {
        for (var i = 0; i < chapterButtons.Length; i++)
        {
            // The id is the array index, which ButtonSelected uses to index chapterButtons.
            chapterButtons[i].id = i;
            chapterButtons[i].chaptersMenuScroll = this;
        }
    }

    private void Start()
    {
        scrollbar.value = 0;
        // Forcing a layout update makes masterChapterMenu's width current before the division;
        // with the default 600 and a width of 3000, scrollAmount is 0.2.
        Canvas.ForceUpdateCanvases();
        scrollAmount = randomNumberThatWorks / masterChapterMenu.rect.width;
    }

    private void Update()
    {
        if (chaptersMenu.DifficultySelectionMenuOpen) return;

        if (InputSystem.instance &&
            (InputSystem.instance.playerRewired.GetButtonDown("Menu Horizontal") ||
             InputSystem.instance.playerRewired.GetButtonDown("Menu Vertical")))
        {
            var anythingSelected = false;
            foreach (var button in chapterButtons)
            {
                if (!button.isSelected) continue;
                anythingSelected = true;
                break;
            }

            if (btnBack.isSelected || btnStartChapter.isSelected || btnSelectDifficulty.isSelected)
            {
                anythingSelected = true;
            }

            if (!anythingSelected)
            {
                chapterButtons[0].Select();
            }
        }

        // Easing runs only after ButtonSelected has cleared useMouse; before that, the scrollbar
        // is left alone.
        if (useMouse) return;

        scrollbar.value = Mathf.SmoothDamp(scrollbar.value, scrollbarTarget, ref refVelocity, 0.3f);
    }

    public void ButtonSelected(int id)
    {
        var nav = btnBack.navigation;
        nav.selectOnUp = chapterButtons[id];
        btnBack.navigation = nav;
        
        nav = btnStartChapter.navigation;
        nav.selectOnUp = chapterButtons[id];
        btnStartChapter.navigation = nav;

        useMouse = false;

        // The first three chapters keep the list at the top; each later one scrolls by
        // scrollAmount per extra step, e.g. id 5 with scrollAmount 0.2 targets 0.6, and the target
        // is capped at 1.
        if (id > 2)
        {
            scrollbarTarget = Mathf.Clamp01(scrollAmount * (id - 2));
        }
        else
        {
            scrollbarTarget = 0;
        }
    }
}
