/*
 * Asset holding the controller records and per-action icon sets, created from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ControllerData")]
public class ControllerDataSO : ScriptableObject
{
    public ControllerData[] controllers;
    public ControllerIcon[] icons;
}
