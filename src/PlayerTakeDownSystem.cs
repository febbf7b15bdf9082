/*
 * Lets a grounded player take down an NPC directly ahead by pressing F, then marks the player as
 * busy for takeDownDuration seconds. Nothing advances unless MyUpdate is called each frame,
 * because the timer only moves there.
 */
using UnityEngine;

public class PlayerTakeDownSystem : MonoBehaviour {

    public LayerMask enemyLayer;

    public float distance;

    public Transform playerTransform;

    public float takeDownDuration;
    private float elapsedTakeDown;

    private bool isInTakeDownAnimation = false;
    public bool IsInTakeDownAnimation => isInTakeDownAnimation;

    public void MyUpdate(Player player) {
        if (!isInTakeDownAnimation && player.IsGrounded) {
            if (Physics.Raycast(playerTransform.position, playerTransform.forward, out RaycastHit hit, distance, enemyLayer)) {
                var npc = hit.transform.root.GetComponent<BaseNpcController>();
                if (npc && npc.IsTakedownable) {
                    if (Input.GetKeyDown(KeyCode.F)) {
                        npc.TakeDown();
                        isInTakeDownAnimation = true;
                        elapsedTakeDown = 0f;
                    }
                }
            }
        } else {
            // Tick
            elapsedTakeDown += Time.deltaTime;

            // This branch is also reached while airborne outside a takedown; the timer then just
            // keeps growing, and starting a takedown resets it to zero.
            if (elapsedTakeDown > takeDownDuration) {
                isInTakeDownAnimation = false;
            }
        }
    }

}
