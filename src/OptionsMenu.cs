/*
 * Options screen in which Back, Cancel and Apply only log and hide the menu, and Defaults only
 * logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : SimpleMenu<OptionsMenu>
{
    public override void OnBackPressed()
    {
        Debug.Log("OptionsMenu back pressed");
        SimpleMenu<OptionsMenu>.Hide();
    }

    public void OnCancelPressed()
    {
        Debug.Log("Cancel pressed");
        SimpleMenu<OptionsMenu>.Hide();
    }

    public void OnDefaultsPressed()
    {
        Debug.Log("Defaults pressed");
    }
    
    public void OnApplySettingsPressed()
    {
        Debug.Log("On apply settings pressed");
        SimpleMenu<OptionsMenu>.Hide();
    }
}
