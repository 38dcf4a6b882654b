/*
 * Declares a component with no members, adding no behaviour when attached.
 */
using UnityEngine;

public class SaveTesterSpawner : MonoBehaviour
{

}
