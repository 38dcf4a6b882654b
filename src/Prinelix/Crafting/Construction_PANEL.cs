/*
 * Wall panel construction supported by a foundation, either directly or because a connector's
 * construction is itself snapped to one. After placement it adds end caps at the left and right
 * positions when they are free, records which caps it made, and rebuilds them on load from the
 * saved flags.
 */
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_PANEL : Constructing, IHaveAttribute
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
        private GameObject _cap;

        [SerializeField]
        private Transform _leftCapPosition;

        [SerializeField]
        private Transform _rightCapPosition;

        private bool _hasLeftCap = false;
        private bool _hasRightCap = false;

        protected override void DoPlace(System.Collections.Generic.IList<Connector> connectors)
        {
            base.DoPlace(connectors);
            CheckForCaps();
        }

        /// <summary>
        /// Refreshes every touched connector except this panel's own DOOR connectors, then its own
        /// non-DOOR connectors.
        /// </summary>
        protected override void UpdateConnectorsAtPlacement(System.Collections.Generic.IList<Connector> connectors)
        {
            for (int i = 0; i < connectors.Count; i++)
            {
                Connector connector = connectors[i];
                if (connector.Constructing != this || connector.Type != ConnectorType.DOOR)
                    connector.Refresh();
            }

            for (int i = 0; i < MyConnectors.Length; i++)
            {
                Connector connector = MyConnectors[i];
                if (connector.Type != ConnectorType.DOOR)
                    connector.Refresh();
            }
        }

        protected override bool CheckPlacementIsSupported(System.Collections.Generic.IList<Connector> connectors)
        {
            foreach (var connector in connectors)
            {
                if (connector.Constructing is Construction_FOUNDATION)
                    return true;
            }

            foreach (var connector in connectors)
            {
                // Support one step removed: the connector's construction is itself snapped onto a
                // foundation.
                if (connector.Constructing.SnappedConnector && connector.Constructing.SnappedConnector.Constructing is Construction_FOUNDATION)
                    return true;
            }

            return false;
        }

        private void CheckForCaps()
        {
            // No caps are added when the panel is snapped to a half-height wall.
            if (SnappedConnector.Constructing.ColliderType == GhostCollider.ColliderType.WALL_HALF)
                return;

            // The sphere of radius 0.14 sits 0.14 below the cap point, so it spans from that point
            // down to 0.28 below it. A cap is made only when nothing on the constructions layer is
            // found there.
            if (!Physics.CheckSphere(_leftCapPosition.position - new Vector3(0, 0.14f, 0), 0.14f, 1 << Layers.CONSTRUCTIONS))
            {
                CreateCap(_leftCapPosition.position);
                _hasLeftCap = true;
            }

            if (!Physics.CheckSphere(_rightCapPosition.position - new Vector3(0, 0.14f, 0), 0.14f, 1 << Layers.CONSTRUCTIONS))
            {
                CreateCap(_rightCapPosition.position);
                _hasRightCap = true;
            }
        }

        private void CreateCap(Vector3 position)
        {
            // Caps are parented to the panel with identity local rotation, so they follow its
            // orientation.
            var cap = Instantiate(_cap, position, Quaternion.identity);
            cap.transform.parent = transform;
            cap.transform.localRotation = Quaternion.identity;
        }

        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("HasLeftCap", JSerializer.Serialize(_hasLeftCap));
            data.AddField("HasRightCap", JSerializer.Serialize(_hasRightCap));
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            JObject leftCap = data.GetField("HasLeftCap");
            _hasLeftCap = leftCap.GetValue<bool>();

            JObject rightCap = data.GetField("HasRightCap");
            _hasRightCap = rightCap.GetValue<bool>();

            // Caps are recreated from the saved flags without repeating the physics check.
            if (_hasLeftCap)
            {
                CreateCap(_leftCapPosition.position);
            }
            if (_hasRightCap)
            {
                CreateCap(_rightCapPosition.position);
            }
        }
    }
}
