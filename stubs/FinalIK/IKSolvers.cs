// Stand-in for RootMotion Final IK: the solvers of AimIK, LimbIK and CCDIK, with the settings the game sets.
using UnityEngine;

namespace RootMotion.FinalIK
{
    [System.Serializable]
    public abstract class IKSolver
    {
        [System.Serializable]
        public class Bone
        {
            public float weight = 1f;
        }

        /// <summary>The position the solver reaches for.</summary>
        public Vector3 IKPosition;

        /// <summary>How much the solver moves the bones (0..1).</summary>
        public float IKPositionWeight = 1f;
    }

    [System.Serializable]
    public abstract class IKSolverHeuristic : IKSolver
    {
        /// <summary>When set, the solver reaches for this transform instead of IKPosition.</summary>
        public Transform target;
        public Bone[] bones = new Bone[0];
    }

    [System.Serializable]
    public class IKSolverAim : IKSolverHeuristic
    {
        /// <summary>The transform that is aimed at the target.</summary>
        public Transform transform;
        /// <summary>The local axis of that transform that is aimed.</summary>
        public Vector3 axis = Vector3.forward;
    }

    [System.Serializable]
    public class IKSolverCCD : IKSolverHeuristic
    {
    }

    [System.Serializable]
    public class IKSolverTrigonometric : IKSolver
    {
        public Transform target;
        public float IKRotationWeight = 1f;
    }

    [System.Serializable]
    public class IKSolverLimb : IKSolverTrigonometric
    {
    }
}
