/*
 * Scene alarm point that raises the shared alarm once Init has handed it the director.
 */
using UnityEngine;

public class AlarmBox : MonoBehaviour
{
    public Transform npcPosition;

    private AIDirector aiDirector;

    public void Init(AIDirector aiDirector)
    {
        this.aiDirector = aiDirector;
    }

    public void InitiateAlarm()
    {
        aiDirector.AlarmSystem.Alert();
    }
}
