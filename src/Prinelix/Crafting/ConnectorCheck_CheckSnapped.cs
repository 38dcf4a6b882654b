/*
 * Connector check that passes only when the referenced snap modifier reports a snap, the snapped
 * object's layer is allowed and the placement's up axis is within a tilt limit.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConnectorCheck_CheckSnapped : ConnectorCheck
    {
        [SerializeField] private float _maxSnapAngle = 15.0f;
        [SerializeField] private PlacementModifier_SnapBase _placementModifier;
        [SerializeField, Tooltip("If during check it's connected to a connector than the check is valid")]
        private bool _ignoredSnappedObjectIfConnected = false;
        /// <summary>
        /// A mask value of zero disables the layer test, as does having no snapped object.
        /// </summary>
        [SerializeField] private LayerMask _layerMask = new LayerMask();

        public override bool Check(Placement placement, Connector connector)
        {
            // When the flag is set and BravaNia.IsValid accepts the connector, every other test is
            // skipped.
            if (_ignoredSnappedObjectIfConnected && BravaNia.IsValid(connector))
                return true;

            // Check layers are valid
            if (_placementModifier.SnappedObject != null && _layerMask.value > 0 && (_layerMask.value & (1 << _placementModifier.SnappedObject.layer)) == 0)
            {
                return false;
            }

            // Check angle is valid
            if (_maxSnapAngle > 0.0f)
            {
                // Tilt is the angle between the rotated up vector and world up; a 20 degree roll
                // gives 20 > 15 and fails. A limit of zero or less disables this test.
                float angle = Mathf.Acos(Vector3.Dot(placement.Rotation * Vector3.up, Vector3.up)) * Mathf.Rad2Deg;
                if (angle > _maxSnapAngle)
                    return false;
            }

            return _placementModifier.Snapped;
        }
    }
}
