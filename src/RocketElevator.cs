/*
 * Moves an elevator through an Animator bool and carries riders: colliders entering its trigger
 * become its children, so they follow its motion.
 */
using UnityEngine;

public class RocketElevator : MonoBehaviour
{
        [SerializeField] private Animator animator;

        public void StartElevator()
        {
                if (animator)
                        animator.SetBool("Moving", true);
                else Debug.LogError($"{transform.name} is missing Animator component!");
        }

        public void StopElevator()
        {
                if (animator)
                        animator.SetBool("Moving", false);
                else Debug.LogError($"{transform.name} is missing Animator component!");
        }

        private void OnTriggerEnter(Collider other)
        {
                other.transform.SetParent(transform);
        }

        private void OnTriggerExit(Collider other)
        {
                // Exit reparents to the scene root, not to any earlier parent.
                other.transform.SetParent(null);
        }
}
