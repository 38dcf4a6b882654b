/*
 * Foundation construction that reports its health fraction as its attribute value (for example, 50
 * of 200 points gives 0.25) and widens its proximity distance by 0.30.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_FOUNDATION : Constructing, IHaveAttribute
    {
        [Header("ATTRIBUTE")]

        [SerializeField]
        private IconType _type = IconType.Construction;
        IconType IHaveAttribute.Type { get { return _type; } }

        float IHaveAttribute.GetValue()
        {
            return (float)HealthPoints / (float)MaximumHealthPoints;
        }

        [SerializeField]
        private Transform _geometryCenter;
        /// <summary>
        /// Falls back to the object's own transform when no center is assigned, and caches it.
        /// </summary>
        public Transform GeometryCenter
        {
            get
            {
                if (!_geometryCenter)
                {
                    _geometryCenter = transform;
                }
                return _geometryCenter;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            ProximityDistance += 0.30f;
        }

        public override void Damage(float damage, IBase damager)
        {
            base.Damage(damage, damager);
        }
    }
}
