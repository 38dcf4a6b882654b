/*
 * Empty component that adds no fields or behaviour to MonoBehaviour.
 */
using Prinelix.UI;
using UnityEngine;

public class NewGamePlayerViewAdapter : MonoBehaviour
{
}
