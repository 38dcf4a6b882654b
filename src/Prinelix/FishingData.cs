/*
 * Serializable per-fish tuning values set in the inspector; every numeric field starts at 1.
 */
using System;
using UnityEngine;

namespace Prinelix
{
  [Serializable]
  public class FishingData
  {
    public FishSize FishType;
    /// <summary>
    /// FishBase.Start skips registering with FishingManager while this is null.
    /// </summary>
    public Interactive_FISH FishPrefab;
    public float Strength = 1;
    public float DodgeSpeed = 1;
    public float DodgeRate = 1;
    public float RecoverTime = 1;
    public float ResistTime = 1;
    public int Population = 1;
  }
}
