/*
 * A scene-scoped registry of fish, created on first access and cleared when the scene is
 * destroyed. A lookup walks the fish in the order they were added and returns the first one whose
 * interest radius contains the point, or null if none does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
  public class FishingManager : ISceneClassInstance
  {
    private readonly List<FishBase> _fishes = new List<FishBase>();

    private static FishingManager _Instance;

    public static FishingManager Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = Game.CreateSceneClassInstance<FishingManager>();

        return _Instance;
      }
    }

    void ISceneClassInstance.OnSceneDestroy()
    {
      _fishes.Clear();
      _Instance = null;
    }

    public void Add(FishBase fish)
    {
      _fishes.Add(fish);
    }

    public void Remove(FishBase fish)
    {
      _fishes.Remove(fish);
    }

    public IFishable GetInterestedFishableAt(Vector3 position)
    {
      for (int i = 0; i < _fishes.Count; i++)
      {
        FishBase fish = _fishes[i];
        // The query point's height is replaced by each fish renderer's height, so only horizontal
        // distance matters; the vector is a copy, so the caller's value is unchanged.
        position.y = fish.FishRenderer.transform.position.y;
        if (fish.CheckPositionInInterestRadius(position))
          return fish;
      }

      return null;
    }
  }
}
