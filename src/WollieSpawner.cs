/*
 * Exposes a serialized Transform through a read-only property.
 */
using UnityEngine;

public class WollieSpawner : MonoBehaviour
{
    [SerializeField] private Transform _wolliePosition;

    public Transform WolliePosition
    {
        get { return _wolliePosition; }
    }

}
