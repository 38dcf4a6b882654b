// Stand-in for SE Natural Bloom & Dirty Lens: the bloom image effect; it renders nothing.
using UnityEngine;

public class SENaturalBloomAndDirtyLens : MonoBehaviour
{
}
