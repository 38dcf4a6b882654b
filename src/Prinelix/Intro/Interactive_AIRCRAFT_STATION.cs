/*
 * A fillable aircraft station whose level is raised by a RefillerBase asset set in the inspector.
 * InteractWithObject packs the player, the station and the held object into RefillArgs for the
 * refiller, which calls back into this station's IHaveFuel Refill. When the level reaches the
 * maximum, the station completes its end-game objective through the AircraftManager, turns off
 * interaction and raises Filled. Initialize has to run before any refill so the manager is set,
 * and it also subscribes the proximity and objective events that drive Activated.
 */
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Language;
using Prinelix.Serialization.Json;
using JToken = Prinelix.Serialization.Json.JObject;
using Renmelia;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Intro
{
    public class Interactive_AIRCRAFT_STATION : ReplicableMonoBehaviour, IInteractable, ISelectable, IHaveAttribute, IHaveFuel
    {
        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _displayName;
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private Selecting _selecting;
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;
        private MiniGuid _referenceId;
        
        [Header("REFILLING VALUES")]
        [SerializeField]
        private float _maxValue = 1;
        [SerializeField]
        private float _value = .7f;
        [SerializeField]
        private RefillerBase _refiller;
        [Header("STATION OBJECTIVE")]
        [SerializeField]
        private int _endGameObjectiveId = -1;

        private AircraftManager _aircraftManager;
        [Header("EVENTS")]
        public BoolUnityEvent Activated;
        public UnityEvent Filled;

        public string DisplayName { get { return _displayName; } }
        public Selecting Selecting { get { return _selecting; } }
        public IconType Type { get { return _type; } }
        /// <summary>
        /// Gives the fill as a fraction; with the defaults this is 0.7 / 1 = 0.7.
        /// </summary>
        public float GetValue() { return _value / _maxValue; }
        public Transform TransformParent { get; set; }
        public CraftingType CraftingType { get { return CraftingType.Empty; } }
        public RaycastMode RaycastMode { get { return RaycastMode.Collider; } }
        public bool CanParent { get; set; }
        public bool IsDamageable { get { return false; } }
        public bool CanInteract { get; set; } = true;

        public string GetInteractionDescription(int playerId, IBase obj)
        {
            return _refiller.GetInteractionDescription(this, obj);
        }

        public override MiniGuid ReferenceId
        {
            get
            {
                if (_referenceId.IsDefault())
                    _referenceId = MiniGuid.AIRCRAFT_STATION(transform.position);

                return _referenceId;
            }

            set
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Exposed only through IHaveFuel, so refillers read capacity and level through the
        /// interface.
        /// </summary>
        float IHaveFuel.FuelCapacity { get { return _maxValue; } }
        float IHaveFuel.Fuel { get { return _value; } }

        #region API

        protected virtual void OnFilled()
        {
            // Sets CanInteract to false before the Filled listeners run.
            CanInteract = false;
            Filled?.Invoke();
        }

        public void Initialize(AircraftManager aircraftManager)
        {
            _aircraftManager = aircraftManager;

            _aircraftManager.Proximity.EnteredProximity.AddListener(EndGameProximity_EnteredProximity);
            _aircraftManager.Proximity.LeftProximity.AddListener(EndGameProximity_LeftProximity);
            _aircraftManager.Objectives.ObjectivesCompleted.AddListener(EndGameObjectives_ObjectivesCompleted);
        }

        private void OnDestroy()
        {
            // _aircraftManager is null when Initialize was never called, so there is nothing to
            // unsubscribe.
            if (_aircraftManager != null)
            {
                _aircraftManager.Proximity?.EnteredProximity.RemoveListener(EndGameProximity_EnteredProximity);
                _aircraftManager.Proximity?.LeftProximity.RemoveListener(EndGameProximity_LeftProximity);
                _aircraftManager.Objectives?.ObjectivesCompleted.RemoveListener(EndGameObjectives_ObjectivesCompleted);
            }
        }

        #endregion

        #region Interactive

        public void Damage(float damage, IBase damager) { }
        public void Destroy() { }
        public void Parent() { }

        #endregion

        #region Events

        private void EndGameObjectives_ObjectivesCompleted()
        {
            // Completing the objectives switches activation off, the same as leaving proximity.
            Activated?.Invoke(false);
        }

        private void EndGameProximity_EnteredProximity()
        {
            Activated?.Invoke(true);
        }

        private void EndGameProximity_LeftProximity()
        {
            Activated?.Invoke(false);
        }

        #endregion

        #region IInteractable

        public bool Interact(IPlayer player)
        {
            // A plain interaction never refills; only an interaction with a held object reaches
            // the refiller.
            return false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj)
        {
            return _refiller.DoRefill(new RefillArgs { Player = player, Refillable = this, Obj = obj });
        }

        float IHaveFuel.Refill(float availableFuel)
        {
            // Takes only what fits. For example, with _maxValue 1, _value 0.7 and availableFuel 2,
            // the amount is 0.3, and 0.3 is returned so the caller knows how much was used.
            float amount = Mathf.Min(_maxValue - _value, availableFuel);
            if(amount > 0)
            {
                _value += amount;
                _value = Mathf.Clamp(_value, 0, _maxValue);

                // Completion needs the clamped level to equal _maxValue exactly.
                if(_value == _maxValue)
                {
                    // Uses _aircraftManager, so Initialize must have run before this point.
                    _aircraftManager.Objectives.CompleteObjective(_endGameObjectiveId);
                    OnFilled();
                }
            }
            return amount;
        }

        #endregion

        #region API

        public override JObject Save()
        {
            JObject data = new JObject();
            data.AddField("Value", _value);

            return data;
        }

        public override void Load(JObject data)
        {
            JToken valueToken = data.GetField("Value");
            // Read without a presence check, so the data must contain Value.
            _value = valueToken.GetValue<float>();

            // Restores the filled state on load, which turns off interaction and raises Filled
            // again, but does not complete the objective here.
            if (_value == _maxValue)
                OnFilled();
        }

        #endregion

    }
}
