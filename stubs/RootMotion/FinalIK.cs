// Stand-in for Final IK (RootMotion.FinalIK): IK components that only hold their solver's settings; no bones are posed.
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    // What the IK solvers share: the target and how much the IK applies.
    [Serializable]
    public class IKSolver
    {
        public float IKPositionWeight = 1f;
        public Transform target;

        public void SetIKPositionWeight(float weight) => IKPositionWeight = Mathf.Clamp(weight, 0f, 1f);
    }

    [Serializable]
    public class IKSolverAim : IKSolver
    {
        // The transform that is aimed (e.g. a gun's muzzle).
        public Transform transform;
    }

    [Serializable]
    public class IKSolverCCD : IKSolver
    {
    }

    [Serializable]
    public class IKSolverLookAt : IKSolver
    {
    }

    public class AimIK : MonoBehaviour
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class LookAtIK : MonoBehaviour
    {
        public IKSolverLookAt solver = new IKSolverLookAt();
    }

    public class CCDIK : MonoBehaviour
    {
        public IKSolverCCD solver = new IKSolverCCD();
    }
}
