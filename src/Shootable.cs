/*
 * Exposes a damage event, assigned in the Inspector, through a read-only Shot property.
 */
using UnityEngine;

public class Shootable : MonoBehaviour {
  [SerializeField] private DamageUnityEvent _shot;

  public DamageUnityEvent Shot {
    get { return _shot; }
  }
}
