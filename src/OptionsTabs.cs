/*
 * Switches the options panels with a cross-fade: the old panel fades out over half of
 * fadeDuration, then the new one fades in over the other half, while the tab buttons scale between
 * unactiveScale and activeScale. TabChange records the old and new panel indices, restarts the
 * fade coroutine if one is running, and writes the new index into activeTab on the
 * OptionsTabbedMenu that must sit on the same GameObject. Four selection rows are shown on every
 * tab.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsTabs : MonoBehaviour
{
    [Header("Settings")]
    public float fadeDuration = 0.5f;
    public float activeScale = 1.15f;
    public float unactiveScale = 0.9f;

    [Header("Content")]
    private int lastPanel;
    private int currentPanel;
    public CanvasGroup[] tabPanels;
    public RectTransform[] tabButtons;
    private Coroutine fadeRoutine;
    /// <summary>
    /// True while FadeOutIn runs, so TabChange knows to stop it before starting a new one.
    /// </summary>
    private bool fading;

    // Selection rows
    public GameObject[] selectionRows;

    /// <summary>
    /// Only panel 0 starts active and opaque; button scales are not set until the first fade.
    /// </summary>
    public void Start()
    {
        currentPanel = 0;
        for (int i = 0; i < tabPanels.Length; i++)
        {
            if (i == currentPanel)
            {
                tabPanels[i].gameObject.SetActive(true);
                tabPanels[i].alpha = 1f;
            }
            else
            {
                tabPanels[i].gameObject.SetActive(false);
                tabPanels[i].alpha = 0f;
            }
        }

        UpdateSelectionRowAmount();
    }

    /// <summary>
    /// An interrupted fade resumes from the leaving panel's current alpha rather than from 1.
    /// </summary>
    public void TabChange(int id)
    {
        if (id == currentPanel)
            return;

        lastPanel = currentPanel;
        currentPanel = id;

        if (fading)
            StopCoroutine(fadeRoutine);

        fadeRoutine = StartCoroutine(FadeOutIn());
        GetComponent<OptionsTabbedMenu>().activeTab = currentPanel;
        UpdateSelectionRowAmount();
    }

    public void PreviousTab()
    {
        // Clamped rather than wrapped: on the first tab the result stays 0, and TabChange then
        // returns without doing anything.
        int newTab = currentPanel - 1;
        newTab = Mathf.Clamp(newTab, 0, tabPanels.Length - 1);
        TabChange(newTab);
    }

    public void NextTab()
    {
        int newTab = currentPanel + 1;
        newTab = Mathf.Clamp(newTab, 0, tabPanels.Length - 1);
        TabChange(newTab);
    }

    /// <summary>
    /// True when the event system's current selection is one of the row objects.
    /// </summary>
    public bool IsAnySelectionRowSelected()
    {
        foreach (var item in selectionRows)
        {
            if (EventSystem.current.currentSelectedGameObject == item)
                return true;
        }
        return false;
    }

    public void UpdateSelectionRowAmount()
    {
        // Deactivate all first
        for (int i = 0; i < selectionRows.Length; i++)
        {
            selectionRows[i].SetActive(false);
        }

        // Four matches the row ids 0–3 that each tab handles in OptionsTabbedMenu, and
        // selectionRows must hold at least four entries.
        ActivateSelectionRows(4);
    }

    private void ActivateSelectionRows(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            selectionRows[i].SetActive(true);
        }
    }



    /// <summary>
    /// Uses unscaled time, so the fade also runs while Time.timeScale is 0. With fadeDuration 0.5,
    /// each half takes 0.25 s when starting from full alpha.
    /// </summary>
    private IEnumerator FadeOutIn()
    {
        fading = true;

        // Get remaining alpha
        float alpha = tabPanels[lastPanel].alpha;
        if (alpha > 1f)
            alpha = 1f;

        // Set others to false
        for (int i = 0; i < tabPanels.Length; i++)
        {
            // The leaving panel is skipped so it stays visible while it fades out.
            if (i == lastPanel)
                continue;

            if (i == currentPanel)
            {
                tabPanels[i].gameObject.SetActive(true);
                tabPanels[i].alpha = 0f;
            }
            else
            {
                tabPanels[i].gameObject.SetActive(false);
                tabPanels[i].alpha = 0f;
                // A tab left by a stopped fade keeps no partial scale.
                tabButtons[i].localScale = new Vector3(unactiveScale, unactiveScale, 1f);
            }
        }

        // Fade out/in
        while (alpha > 0f)
        {
            // Fade out last
            alpha -= Time.unscaledDeltaTime / (fadeDuration / 2);
            if (alpha < 0f)
                alpha = 0f;

            tabPanels[lastPanel].alpha = alpha;

            // Button scale
            float scale = Mathf.Lerp(tabButtons[lastPanel].localScale.x, unactiveScale, 1f - alpha);
            tabButtons[lastPanel].localScale = new Vector3(scale, scale, 1f);

            yield return null;
        }

        while (alpha < 1f)
        {
            // Fade in current
            alpha += Time.unscaledDeltaTime / (fadeDuration / 2);
            if (alpha > 1f)
                alpha = 1;

            tabPanels[currentPanel].alpha = alpha;


            // Button scale
            float scale = Mathf.Lerp(tabButtons[currentPanel].localScale.x, activeScale, alpha);
            tabButtons[currentPanel].localScale = new Vector3(scale, scale, 1f);

            yield return null;
        }

        // Set last to false after fade is done
        tabPanels[lastPanel].gameObject.SetActive(false);
        tabPanels[lastPanel].alpha = 0f;

        // Remaining active menu panel is at 100% opacity
        tabPanels[currentPanel].alpha = 1f;


        // Set button scale
        tabButtons[lastPanel].localScale = new Vector3(unactiveScale, unactiveScale, 1f);
        tabButtons[currentPanel].localScale = new Vector3(activeScale, activeScale, 1f);

        // Waits one more frame before clearing fading.
        yield return null;

        fading = false;
    }
}
