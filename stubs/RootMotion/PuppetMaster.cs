// Stand-in for PuppetMaster (RootMotion.Dynamics): the ragdoll controller only holds its settings; no physics runs.
using System;
using UnityEngine;

namespace RootMotion.Dynamics
{
    // One ragdoll part: its rigidbody and the transform it moves.
    [Serializable]
    public class Muscle
    {
        public Transform transform;
        public Rigidbody rigidbody;
    }

    public class PuppetMaster : MonoBehaviour
    {
        public enum Mode { Active, Kinematic, Disabled }

        [Serializable]
        public struct StateSettings
        {
            // Muscle weight used while the puppet is dead.
            public float deadMuscleWeight;
        }

        public Mode mode;
        public float pinWeight = 1f;
        public float muscleWeight = 1f;
        public bool internalCollisions;
        public bool angularLimits;
        public StateSettings stateSettings = new StateSettings { deadMuscleWeight = 0.01f };
        public Muscle[] muscles = new Muscle[0];
    }

    // Base of the puppet behaviours that react to the puppet's state.
    public abstract class BehaviourBase : MonoBehaviour
    {
        // Called when the puppet is reactivated (e.g. after being killed).
        public abstract void OnReactivate();
    }
}
