/*
 * On Start, hands its serialized LodGroup to the nearest LodController on itself or a parent,
 * which replaces its own Lods with them. Without a controller, nothing happens.
 */
namespace Prinelix.Rendering
{
    using UnityEngine;

    public class LodControllerChild : MonoBehaviour
    {
        [SerializeField]
        private LodGroup _lodGroup;

        private void Start()
        {
            this.AdoptParentLodGroup();
        }

        public void AdoptParentLodGroup()
        {
            var controller = this.transform.GetComponentInParent<LodController>();
            if (controller != null)
                controller.AdoptLodGroup(this._lodGroup);
        }
    }
}
