// Stand-in for Amplify Impostors: the AmplifyImpostor component (the rest of the namespace is in src/AmplifyImpostors); it bakes nothing.
using UnityEngine;

namespace AmplifyImpostors
{
    public class AmplifyImpostor : MonoBehaviour
    {
    }
}
