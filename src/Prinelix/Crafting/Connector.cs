/*
 * Decides whether a construction piece being placed may snap onto another piece's connector, and
 * tracks which constructions occupy this connector's sphere. Refresh gathers the Constructing
 * components that overlap the sphere collider, leaves out the owner, and marks the connector valid
 * only while nothing else is there. ConnectTo then rejects a target that is not valid, has a
 * different type, is over the tier cap or fails an attached ConnectorCheck; otherwise it writes
 * the snap pose into the Placement. Save stores validity, type, collider and, for an occupied
 * connector, the reference ids of its occupants. Load restores validity at once and resolves those
 * ids in a callback that runs after level loading finishes.
 */
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

namespace Prinelix.Crafting
{
    [ExecuteInEditMode]
    public class Connector : MonoBehaviour
    {
        /// <summary>
        /// The construction that owns this connector; Refresh excludes it from the occupants and
        /// ConnectTo reads its crafting tier.
        /// </summary>
        [SerializeField] private Constructing _constructing = null;
        [SerializeField] private ConnectorType _type;
        /// <summary>
        /// Zero means no tier limit; otherwise ConnectTo fails when the owner's crafting attribute
        /// type is above this value.
        /// </summary>
        [SerializeField] private AttributeType _maximumTier;
        [SerializeField] private bool _isValid;
        /// <summary>
        /// When false the IsValid setter ignores writes, so Refresh cannot change validity, though
        /// Load still assigns the field directly.
        /// </summary>
        [SerializeField] private bool _canSet = true;
        /// <summary>
        /// When false, ConnectTo accepts a target connector of any type.
        /// </summary>
        [SerializeField] private bool _checkType = true;
        [SerializeField, Tooltip("Don't snap to collider center, used transform position instead")] private bool _useTransformPositionForSnapping = false;

        // GameObject
        private SphereCollider _collider;
        private ConnectorCheck[] _checks;

        // Public
        public Constructing Constructing { get { return _constructing; } set { _constructing = value; } }
        public IList<Constructing> Constructions => _constructions;
        public ConnectorType Type => _type;
        public AttributeType MaximumTier => _maximumTier;
        public bool CanSet => _canSet;
        public bool IsValid { get { return _isValid; } set { if (_canSet) _isValid = value; } }
        public SphereCollider Collider
        {
            get
            {
                // Fetched on first access and cached; Unity's overloaded null test also refetches
                // if the cached component was destroyed.
                if (_collider == null)
                    _collider = GetComponent<SphereCollider>();
                return _collider;
            }
        }
        public IList<ConnectorCheck> Checks
        {
            get
            {
                // Fetched once from this GameObject, so checks added after the first read are not
                // seen.
                if (_checks == null)
                    _checks = GetComponents<ConnectorCheck>();
                return _checks;
            }
        }

        // Private
        private List<Constructing> _constructions = new List<Constructing>();

        #region Public
        public void Enable(bool enabled)
        {
            Collider.enabled = enabled;
        }

        /// <summary>
        /// Tests run in order and stop at the first failure; the placement is only written when
        /// every test passes, so a false return leaves it unchanged and the checks see its incoming
        /// pose. Example: with _maximumTier 2 and an owner attribute type of 3, the call returns
        /// false before any ConnectorCheck runs.
        /// </summary>
        public bool ConnectTo(Connector connector, Placement placement)
        {
            if (!connector.IsValid)
                return false;

            if (_checkType && _type != connector.Type)
                return false;

            if (_maximumTier > 0 && _constructing.CraftingType.AttributeType > _maximumTier)
                return false;

            for (int i = 0; i < Checks.Count; i++)
            {
                if (!Checks[i].Check(placement, connector))
                    return false;
            }

            // Snaps either to the target's transform origin or to the world-space centre of its
            // sphere collider; a collider centre of (0,0.5,0) on an unrotated, unscaled connector
            // at (10,0,0) gives (10,0.5,0).
            placement.Position = _useTransformPositionForSnapping
                ? connector.transform.position
                : connector.Collider.transform.TransformPoint(connector.Collider.center);

            placement.Rotation = connector.transform.rotation;
            return true;
        }

        public void Refresh(GameObject placingObject = null)
        {
            _constructions.Clear();

            // Overlap query at the collider's world-space centre using its radius as stored,
            // limited to the layer of this connector's parent object, so transform.parent must
            // exist.
            IList<Constructing> nearby = PrinelixPhysics.GetComponentsInSphere<Constructing>(Collider.transform.TransformPoint(Collider.center), Collider.radius, 1 << transform.parent.gameObject.layer);
            for (int i = 0; i < nearby.Count; i++)
            {
                Constructing construction = nearby[i];
                if (construction != _constructing)
                {
                    _constructions.Add(construction);
                }
            }

            // Only when the overlap found nothing at all does the active object being placed count
            // as an occupant, through the Constructing that GetInParent finds for it.
            if (nearby.Count == 0 && placingObject != null && placingObject.activeInHierarchy)
            {
                Constructing construction = placingObject.transform.GetInParent<Constructing>();
                if (construction != _constructing)
                {
                    _constructions.Add(construction);
                }
            }

            // Valid means unoccupied; this goes through the IsValid setter, so it has no effect
            // when _canSet is false.
            IsValid = (_constructions.Count == 0);
        }

        public int GetLocalId()
        {
            return _constructing.GetConnectorId(this);
        }

        #endregion
        #region Save/Load
        public JObject Save()
        {
            JObject connectorData = new JObject();
            // Save valid
            connectorData.AddField(nameof(IsValid), JSerializer.Serialize(IsValid));
            // Save type
            connectorData.AddField(nameof(Type), JSerializer.Serialize(Type));
            // Save collider
            JObject colliderData = JSerializer.Serialize(Collider);
            // The collider entry is keyed by the runtime type name, which is "SphereCollider" for
            // this component.
            connectorData.AddField(Collider.GetType().Name, colliderData);

            // If not valid, save constructions for future loading
            if (!_isValid)
            {
                // Occupants are written only for an invalid connector, matching Load's early
                // return for valid ones; each is stored as the string form of its ReferenceId.
                JObject constructionsData = new JObject();
                for (int i = 0; i < _constructions.Count; ++i)
                {
                    Constructing construction = _constructions[i];
                    constructionsData.Add(JSerializer.Serialize(construction.ReferenceId.ToString()));
                }
                connectorData.AddField(nameof(Constructions), constructionsData);
            }

            return connectorData;
        }

        /// <summary>
        /// Expects the object Save produced. Validity is applied at once and bypasses _canSet,
        /// while the occupant list is only filled when the level loader runs its deferred
        /// callbacks.
        /// </summary>
        public void Load(JObject data)
        {
            JObject isValidData = data.GetField(nameof(IsValid));
            _isValid = isValidData.GetValue<bool>();

            // No other data to load
            if (_isValid)
                return;

            // Load constructions
            var constructionsData = data.GetField(nameof(Constructions));
            // A missing or JSON-null Constructions field leaves the occupant list untouched.
            if (constructionsData != null && !constructionsData.IsNull())
            {
                // Defer loading on level finish
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    foreach (JObject constructionData in constructionsData.Children)
                    {
                        MiniGuid referenceId = constructionData.GetValue<string>().ToMiniGuid();
                        Constructing construction = null;
                        // When Constructing.Structure passes IsValid, the lookup is limited to
                        // that structure's transform hierarchy; otherwise the id's own FindObject
                        // lookup is used.
                        if (Constructing.Structure.IsValid())
                        {
                            construction = Constructing.Structure.transform.FindObject<Constructing>(referenceId, false);
                        }
                        else
                        {
                            construction = referenceId.FindObject<Constructing>(false);
                        }

                        if (construction != null)
                        {
                            _constructions.Add(construction);
                        }
                        else
                        {
                            // Unresolved ids are logged and skipped, so the connector stays
                            // invalid with fewer listed occupants.
                            Debug.LogError("Connector::Load:: Error finding construction by reference [" + constructionData + "]");
                        }
                    }
                });
            }
        }
        #endregion
    }
}
