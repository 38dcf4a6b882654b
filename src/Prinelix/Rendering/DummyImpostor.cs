/*
 * A do-nothing impostor handed out in place of a dynamic one. It is a lazily created singleton
 * component on its own GameObject at the world origin, and it ignores the renderers it is given.
 */
namespace Prinelix.Rendering
{
    using System.Collections.Generic;
    using UnityEngine;

    public class DummyImpostor : ImpostorBase
    {
        private static DummyImpostor _Instance;

        public static DummyImpostor Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so a
                // fresh one is built in that case too.
                if (_Instance == null)
                {
                    _Instance = new GameObject("~DummyImpostor").AddComponent<DummyImpostor>();
                    _Instance.transform.SetAsFirstSibling();
                    _Instance.transform.position = Vector3.zero;
                    _Instance.transform.rotation = Quaternion.identity;
                }

                return _Instance;
            }
        }

        public override void SetRenderables(IEnumerable<Renderer> renderers) { }
    }
}
