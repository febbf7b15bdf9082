/*
 * Codex menu button that reads its page and back-button flag from a CodexButtonValue on the same
 * object at Start. It tracks its own selection for Codex.KeepAButtonSelected, and when selected it
 * records itself with the Codex and, unless it is the back button, switches to its page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CodexButton : Button
{
    public bool IsSelected { get; private set; }

    public HiddenCollectible codexPage;
    bool isBackButton;

    protected override void Start()
    {
        CodexButtonValue buttonValue = GetComponent<CodexButtonValue>();
        codexPage = buttonValue.codexPage;
        isBackButton = buttonValue.isBackButton;
    }

    public override void OnSelect(BaseEventData eventData)
    {
        IsSelected = true;
        base.OnSelect(eventData);
        Codex.instance.ButtonSelected(this);

        if (!isBackButton)
        {
            Codex.instance.ChangeCodexPage(codexPage);
        }
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        IsSelected = false;
        base.OnDeselect(eventData);
    }
}
