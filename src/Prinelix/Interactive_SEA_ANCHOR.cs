using Prinelix.Serialization.Json;
using Ceto;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix
{
   /// <summary>
   /// Used to stop the LIFERAFT from moving on the ocean.
   /// </summary>
   public class Interactive_SEA_ANCHOR : Renmelia.ReplicableMonoBehaviour, IInteractable, IBase, IHasCraftingType, ISelectable, IQueryWaves, ISaveable
   {
      private const float DISTANCE_TO_DEPLOY = 10f;
      private const float MIN_OCEAN_DEPTH_TO_DEPLOY = -5f;
      private const float ANCHOR_DEPTH_BELOW_OCEAN = 1.1f;

      #region SERIALIZED_FIELDS
      [SerializeField]
      private Renmelia.MiniGuid _referenceId = default;

#if UNITY_EDITOR
      [Unity.Prefab.Inspector.DisableInInspector]
#endif
      [SerializeField, Language.LocalizationTermDropdown, Language.LocalizationTermPreview]
      private string _displayName = null;

#if UNITY_EDITOR
      [Unity.Prefab.Inspector.DisableInInspector, PREFAB_PROCESSOR_GetComponent]
#endif
      [SerializeField]
      private Selecting _selecting = null;

      [SerializeField]
      private Transform _packedAnchorTransform;

      [SerializeField]
      private Transform _deployedAnchorTransform;

      [SerializeField]
      private SphereCollider _deployedAnchorCollider;

      [SerializeField]
      private LayerMask _deployedAnchorCollisionMask;

      [SerializeField]
      private VerletLine _deployedAnchorRope;

      [SerializeField]
      private Crafting.InteractiveObject_LIFERAFT _raft;
      #endregion

      #region EVENTS
      public UnityEvent OnDeploy;
      public UnityEvent OnRetrieve;
      #endregion

      #region FIELDS
      public bool Deployed { get; private set; }

      private Ceto.WaveQuery _anchorWaveQuery = new Ceto.WaveQuery();
      private List<Ceto.WaveQuery> _waveQueries;
      #endregion

      #region COROUTINES
      private CoroutineHandle _deployedSequence;
      #endregion

      public override Renmelia.MiniGuid ReferenceId
      {
         get
         {
            if (_referenceId.IsDefault())
            {
               _referenceId = new Renmelia.MiniGuid(_raft.Entity.NetworkId.PackedValue);
            }

            return _referenceId;
         }
         set { }
      }

      #region QUERIES
      public string GetInteractionDescription(int playerId, IBase obj) => Deployed ? "ITEM_INTERACTION_DESCRIPTION_RETRIEVE" : "ITEM_INTERACTION_DESCRIPTION_DEPLOY";
      #endregion

      #region REQUIRED_FIELDS
      public Crafting.CraftingType CraftingType { get; } = new Crafting.CraftingType(AttributeType.None, InteractiveType.None);
      public RaycastMode RaycastMode => RaycastMode.Collider;
      #endregion

      #region INTERFACE_IMPLEMENTATIONS
      public string DisplayName => _displayName;
      public Selecting Selecting => _selecting;

      public Transform TransformParent { get; set; }
      public bool CanParent { get; set; }

      public bool IsDamageable { get; } = false;

     public bool CanInteract { get; set; } = true;
      
      bool IQueryWaves.Active => this.gameObject != null && this.gameObject.activeInHierarchy;

      IEnumerable<WaveQuery> IQueryWaves.WaveQueries
      {
         get
         {
            if ((object)_waveQueries == null)
            {
               _waveQueries = new List<WaveQuery>(1) { _anchorWaveQuery };
            }

            return _waveQueries;
         }
      }

      void IQueryWaves.InRange()
      {
      }

      void IQueryWaves.OutOfRange()
      {
      }
      #endregion

      private void Awake()
      {
         _raft.VehicleMovement.Operated += RaftVehicleMovement_Operated;
      }

      private void OnDestroy()
      {
         Timing.KillCoroutines(_deployedSequence);
         _raft.VehicleMovement.Operated -= RaftVehicleMovement_Operated;

         Singleton<BuoyancyManager>.Instance?.Remove(this);
      }

      private void RaftVehicleMovement_Operated(bool operated)
      {
         // Raft has been operated! Retrieve the anchor!
         if (operated && Deployed)
         {
            Retrieve();
         }
      }

      public bool Interact(IPlayer player)
      {
         if (!Deployed)
         {
            if (!this.CanDeploy())
            {
               Prinelix.UI.LocalizedNotification.Post(player, Prinelix.UI.NotificationPriority.Low, 4f, "SEA_ANCHOR_NTF_TOO_SHALLOW_DESC");
               return false;
            }

            Deploy();
            return true;
         }

         else if (Deployed)
         {
            Retrieve();
            return true;
         }

         return false;
      }

      private void Deploy()
      {
         Singleton<BuoyancyManager>.Instance?.Add(this);

         _deployedAnchorTransform.gameObject.SetActive(true);
         _deployedAnchorTransform.position = base.transform.parent.position + Vector3.down * ANCHOR_DEPTH_BELOW_OCEAN + -Wind.Direction * DISTANCE_TO_DEPLOY;
         _deployedAnchorTransform.rotation = Quaternion.LookRotation(Wind.Direction, Vector3.up);

         _deployedAnchorRope.gameObject.SetActive(true);
         _packedAnchorTransform.gameObject.SetActive(false);

         _raft.Buoyancy.EnableWind(false);
         _raft.Buoyancy.SetDampening(0.7f);

         _deployedSequence = Timing.RunCoroutine(Deployed_Sequence());

         Deployed = true;

         OnDeploy?.Invoke();
      }

      public void Retrieve()
      {
         Singleton<BuoyancyManager>.Instance?.Remove(this);

         _deployedAnchorTransform.gameObject.SetActive(false);
         _deployedAnchorTransform.localPosition = Vector3.zero;

         _deployedAnchorRope.gameObject.SetActive(false);
         _packedAnchorTransform.gameObject.SetActive(true);

         _raft.Buoyancy.EnableWind(true);
         _raft.Buoyancy.ResetDampening();

         Timing.KillCoroutines(_deployedSequence);

         Deployed = false;

         OnRetrieve?.Invoke();
      }

      public bool InteractWithObject(IPlayer player, IBase obj) => Interact(player);

      private bool CanDeploy()
      {
         if (Singleton<StrandedWorld>.Instance == null)
         {
            return true;
         }

         // A flipped version of the LIFERAFT cannot deploy an anchor.
         if (_raft.VehicleMovement.IsOverturned())
         {
            return false;
         }

         // Check all obstacles within range to prevent clipping
         var position = base.transform.parent.position + -Wind.Direction * DISTANCE_TO_DEPLOY;
         bool detectsObstacles = Physics.CheckSphere(position, _deployedAnchorCollider.radius, _deployedAnchorCollisionMask, QueryTriggerInteraction.Ignore);

         if (detectsObstacles)
         {
            return false;
         }

         // Check depth where anchor would be deployed
         if (Singleton<StrandedWorld>.Instance.GetHeight(position) > MIN_OCEAN_DEPTH_TO_DEPLOY)
         {
            return false;
         }

         return true;
      }

      private IEnumerator<float> Deployed_Sequence()
      {
         while (true)
         {
            // Fixed position while deployed
            _anchorWaveQuery.posX = _deployedAnchorTransform.position.x;
            _anchorWaveQuery.posZ = _deployedAnchorTransform.position.z;

            // Keep Y position at ocean level, rotated from wind
            var pos = _deployedAnchorTransform.position;
            pos.y = _anchorWaveQuery.result.height - ANCHOR_DEPTH_BELOW_OCEAN;
            _deployedAnchorTransform.position = pos;

            yield return 0f;
         }
      }

      #region NULL_IMPLEMENTATIONS
      public void Parent() { }
      public void Damage(float damage, IBase damager1) { }
      public void Destroy() { }
      #endregion

      public Serialization.Json.JObject Save()
      {
         var data = new Serialization.Json.JObject();

         data.AddField("Deployed", Deployed);

         return data;
      }

      public void Load(Serialization.Json.JObject data)
      {
         if (data.GetField("Deployed").GetValue<bool>())
         {
            Deploy();
         }
      }
   }
}
