/*
 * Waypoint holding an idle action and a wait time, drawn in the editor as a small sphere coloured
 * by its action.
 */
using UnityEngine;

public class PatrolPoint : MonoBehaviour
{
    public IdleAction npcIdleAction;
    public float waitTime;

    private void OnDrawGizmos()
    {
        // Actions without a case keep whatever Gizmos colour was last set.
        switch (npcIdleAction)
        {
            case IdleAction.GoOrderCoffee:
            case IdleAction.GoSmoke:
            case IdleAction.GoToilet:
                Gizmos.color = Color.green;
                break;
            case IdleAction.None:
                Gizmos.color = Color.yellow;
                break;
            case IdleAction.ConductorKnock:
            case IdleAction.TestoSearch:
                Gizmos.color = Color.magenta;
                break;
        }

        Gizmos.DrawSphere(transform.position, 0.1f);
    }
}
