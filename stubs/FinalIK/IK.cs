// Stand-in for RootMotion Final IK: the IK components the game uses (AimIK, LimbIK, CCDIK); they hold their solver settings and pose nothing.
using UnityEngine;

namespace RootMotion.FinalIK
{
    /// <summary>The base of the IK components: a MonoBehaviour that owns a solver.</summary>
    public abstract class IK : MonoBehaviour
    {
    }

    public class AimIK : IK
    {
        public IKSolverAim solver = new IKSolverAim();
    }

    public class LimbIK : IK
    {
        public IKSolverLimb solver = new IKSolverLimb();
    }

    public class CCDIK : IK
    {
        public IKSolverCCD solver = new IKSolverCCD();
    }
}
