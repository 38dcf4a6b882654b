using UnityEngine;

namespace Prinelix.Rendering
{
    /// <summary>
    /// Lets callers get or replace a shared mesh without knowing which component holds it.
    /// </summary>
    public abstract class MeshProviderBase : MonoBehaviour
    {
        public abstract Mesh SharedMesh { get; set; }
    }
}
