/*
 * Seat pose data; PlayerId starts at -1 and isn't serialized.
 */
using System;
using UnityEngine;

namespace Prinelix
{
  [Serializable]
  public class VehicleSeat
  {
    public Vector3 Position;
    public Quaternion Rotation;
    [NonSerialized]
    public int PlayerId = -1;
  }
}
