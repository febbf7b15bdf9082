/*
 * Keycard that shows its ID on up to two labels at start and, when picked up while marked valid,
 * reports the vault keycard objective.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using TMPro;

public class Keycard : InventoryItem
{
    [Header("Keycard Settings")]
    public int ID;

    [NonSerialized] public bool isValid;

    [SerializeField] private TextMeshProUGUI cardNumber0;
    [SerializeField] private TextMeshProUGUI cardNumber1;

    public ObjectiveMarker objectiveMarker;

    public void Start()
    {
        // Either label may be left unassigned; each is filled only if set.
        if (cardNumber0)
        {
            cardNumber0.text = ID.ToString();
        }
        if (cardNumber1)
        {
            cardNumber1.text = ID.ToString();
        }
    }

    public override void OnPickup()
    {
        if (isValid)
        {
            ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("office.find_correct_keycard", "office.unlock_access_to_vault"));
        }
        picked = true;
        Debug.Log("keycard picked");
    }

    public void ActivateObjectiveMarker()
    {
        // Needs objectiveMarker assigned.
        objectiveMarker.gameObject.SetActive(true);
    }
}
