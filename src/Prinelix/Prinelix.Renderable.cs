/*
 * Mesh-and-material pairs, plus a set of them indexed by a current LOD level that callers set and
 * read.
 */
using System;
using UnityEngine;

namespace Prinelix
{
  [Serializable]
  public class Renderable
  {
    public Mesh Mesh;
    public Material Material;
  }

  [Serializable]
  public class RenderableWithLods
  {
    [SerializeField] private Renderable[] _lods;

    private int _lod;

    public Renderable Renderable => _lods[_lod];

    public void SetLod(int level)
    {
      // Levels beyond the array fall to the last entry; with three LODs, level 5 becomes 2.
      _lod = Mathf.Min(level, _lods.Length - 1);
    }

    public int GetLod()
    {
      return _lod;
    }
  }
}
