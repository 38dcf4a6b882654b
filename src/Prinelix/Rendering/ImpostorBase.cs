/*
 * Common base for impostor components. It stores the prefab and instance ids of the object it
 * stands in for, and the Lod that LodController appends as its last level. Subclasses accept
 * source renderers through SetRenderables. Refresh and Release are optional hooks, empty by
 * default.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;

    public abstract class ImpostorBase : MonoBehaviour
    {
        /// <summary>
        /// Key under which ImpostorManager.Push pools this impostor.
        /// </summary>
        [SerializeField]
        private int _parentPrefabId;
        /// <summary>
        /// Cleared to 0 when the impostor is pooled.
        /// </summary>
        [SerializeField]
        private int _parentInstanceId;
        [SerializeField]
        private Lod _lod = new Lod();

        public abstract void SetRenderables(IEnumerable<Renderer> renderers);

        public int ParentPrefabId
        {
            get
            {
                return this._parentPrefabId;
            }
            set
            {
                this._parentPrefabId = value;
            }
        }
        public int ParentInstanceId
        {
            get
            {
                return this._parentInstanceId;
            }
            set
            {
                this._parentInstanceId = value;
            }
        }
        public Lod Lod => this._lod;

        public virtual void Refresh() { }

        public virtual void Release() { }
    }
}
