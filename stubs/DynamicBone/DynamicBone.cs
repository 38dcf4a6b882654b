// Stand-in for Dynamic Bone: the spring-bone component; it simulates nothing.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
}
