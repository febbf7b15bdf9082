/*
 * Keeps an NPC searching around the alarm system's last known player position while the alarm is
 * on. It asks the navigation helper for a random graph node within searchRadius that has no line
 * of sight, walks there, and picks another on arrival. StateTransition ends the search: to the
 * default state when the alarm goes off, or to ChaseState once the player's location is known.
 */
using UnityEngine;
using static Pathfinding.GraphNode;

public class SearchState : State
{
    public enum SearchSubState {
        GetRandomSearchPoint,
        MoveToSearchPoint
    }

    public SearchSubState currentSubState;

    private Pathfinding.GraphNode targetNode;

    public override void StateStart(BaseNpcController controller)
    {
        currentSubState = SearchSubState.GetRandomSearchPoint;
    }

    public override void StateTransition(BaseNpcController controller)
    {
        // Checked first; the return keeps a switched-off alarm from also triggering the chase
        // below.
        if (!AIDirector.instance.AlarmSystem.AlarmActive) {
            controller.ChangeToDefaultState();
            return;
        }

        if (AIDirector.instance.AlarmSystem.PlayerLocationKnown) {
            controller.ChangeState<ChaseState>();
        }
    }

    public override void StateEnd(BaseNpcController controller)
    {
    }

    public override void StateUpdate(BaseNpcController controller)
    {
        switch (currentSubState) {
            case SearchSubState.GetRandomSearchPoint:
                GetRandomSearchPoint(controller);
                break;
            case SearchSubState.MoveToSearchPoint:
                MoveToSearchPoint(controller);
                break;
        }
    }

    private void GetRandomSearchPoint(BaseNpcController controller)
    {
        targetNode = null;
        targetNode = AIDirector.instance.EnemyNavigationHelper.GetRandomNodeInRadiusWithNoLineOfSight(
            AIDirector.instance.AlarmSystem.latestPlayerPosition,
            AIDirector.instance.AlarmSystem.searchRadius,
            2f);

        // With no node found, the sub-state stays and the query runs again next update.
        if (targetNode != null) {
            currentSubState = SearchSubState.MoveToSearchPoint;
        }
    }
    
    private void MoveToSearchPoint(BaseNpcController controller) {
        
        controller.ResumeMovement();
        // Arrival within 0.5 units loops back to choose a new point, so the search goes on until a
        // transition fires.
        if (controller.MoveToPosition((Vector3)targetNode.position, 0.5f, MovementType.Walking)) {
            currentSubState = SearchSubState.GetRandomSearchPoint;
        }
    }

    public override void StateLateUpdate(BaseNpcController controller)
    {
    }
}
