/*
 * Serializable holder for an ordered list of Lods. The list constructor keeps the given list
 * itself, so later changes show through both references.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;

    [System.Serializable]
    public class LodGroup
    {
        [SerializeField]
        private List<Lod> _lods = new List<Lod>();
        public IList<Lod> Lods => this._lods;

        public LodGroup()
        { }

        public LodGroup(List<Lod> lods)
        {
            this._lods = lods;
        }
    }
}
