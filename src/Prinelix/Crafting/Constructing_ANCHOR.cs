/*
 * Drops and raises an anchor on a raft. Interacting swaps the packed model for a deployed anchor
 * placed on the ground below by raycast. Dropping it turns off the raft's wind and damps its
 * buoyancy. The raft counts its deployed anchors, so only the last retrieval restores normal
 * drift. When the server starts a join-in-progress, an anchor that is up on the raft the local
 * player stands on is dropped automatically, and a notification follows when the join ends. Save
 * stores the Deployed flag, and Load replays the drop through the level loader's deferred list.
 */
using UnityEngine;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Utilities;
using Renmelia;
using Prinelix.UI;
using MEC;

namespace Prinelix.Crafting
{
	public class Constructing_ANCHOR : Constructing, IInteractable {
		
		[SerializeField] private Transform _packedAnchorTransform;
		[SerializeField] private GameObject _deployedAnchorGameObject;
		[SerializeField] private Transform _deployedAnchorTransform;
		[SerializeField] private VerletLine _deployedAnchorRope;

		/// <summary>
		/// Filled lazily by the RaftStructure property. The as-cast leaves it null when Structure
		/// is not a raft.
		/// </summary>
		private Construction_STRUCTURE_RAFT _raftStructure;
		/// <summary>
		/// Set only when a join-in-progress start caused an automatic drop, so the end handler
		/// notifies only in that case.
		/// </summary>
		private bool _serverJoinInProgressAttemptDeploy;
		private bool _deployed;
		
		[HideInInspector] public UnityEngine.Events.UnityEvent OnDeploy;
		[HideInInspector] public UnityEngine.Events.UnityEvent OnRetrieve;

		public bool CanInteract { get; set; } = true;
		
		protected Construction_STRUCTURE_RAFT RaftStructure {
			get {
				if (_raftStructure == null) {
					_raftStructure = Structure as Construction_STRUCTURE_RAFT;
				}

				return _raftStructure;
			}
		}

		public string GetInteractionDescription(int playerId, IBase obj) {
			return !_deployed ? "ITEM_INTERACTION_DESCRIPTION_DROP" : "ITEM_INTERACTION_DESCRIPTION_RETRIEVE";
		}

		protected override void Start() {
			base.Start();
			
			EventManager.AddListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
			EventManager.AddListener<ServerJoinInProgressEnded>(OnServerJoinInProgressEnded);
		}

		private void OnDestroy() {
			EventManager.RemoveListener<ServerJoinInProgressStarted>(OnServerJoinInProgressStarted);
			EventManager.RemoveListener<ServerJoinInProgressEnded>(OnServerJoinInProgressEnded);

			// Retrieving first lowers the raft's AnchorsDeployed count and restores its buoyancy
			// before this object goes away.
			if (_deployed) {
				Retrieve();
			}

			// Deploy reparents the deployed anchor under this object's grandparent, so it is
			// destroyed explicitly here.
			if (_deployedAnchorTransform != null) {
				_deployedAnchorTransform.gameObject.Destroy();
			}
		}
		
		private void OnServerJoinInProgressStarted(ServerJoinInProgressStarted @event) {
			// Cleared first so a flag left from an earlier join cannot trigger the end
			// notification.
			_serverJoinInProgressAttemptDeploy = false;
			if (_deployed) {
				return;
			}
			
			if (PlayerRegistry.LocalPlayer.IsNullOrDestroyed()) {
				return;
			}
			
			if (!PlayerRegistry.LocalPlayer.IsInitialized) {
				return;
			}
			
			if (PlayerRegistry.LocalPlayer.Movement.IsNullOrDestroyed()) {
				return;
			}
			
			if (Structure.IsNullOrDestroyed()) {
				return;
			}

			// Acts only on the raft the local player is standing on, not on every anchored raft.
			if (Structure.transform != PlayerRegistry.LocalPlayer.Movement.ActivePlatform) {
				return;
			}

			_serverJoinInProgressAttemptDeploy = true;
			
			Interact(PlayerRegistry.LocalPlayer);
		}
		
		private void OnServerJoinInProgressEnded(ServerJoinInProgressEnded @event) {
			if (!_deployed || !_serverJoinInProgressAttemptDeploy) {
				return;
			}
			
			LocalizedNotification.Post(PlayerRegistry.LocalPlayer, NotificationPriority.Low, 4f, "ANCHOR_NTF_SERVER_JIP_DEPLOYED");
			
			_serverJoinInProgressAttemptDeploy = false;
		}

		public override void Damage(float damage, IBase damager) {
			base.Damage(damage, damager);
		}

		/// <summary>
		/// Toggles the anchor. A refused drop posts a notification and returns false. Once the
		/// first branch is skipped, the anchor is deployed, so the retrieve branch always runs.
		/// </summary>
		public bool Interact(IPlayer player) {
			if (!_deployed) {
				if (!CanDeploy()) {
					LocalizedNotification.Post(player, NotificationPriority.Low, 4f, "ANCHOR_NTF_CANT_DROP_HERE_DESC");
					return false;
				}
				
				Deploy(GetAnchorPlacement(transform.position));
				return true;
			}

			if (_deployed) {
				Retrieve();
				return true;
			}

			return false;
		}

		public bool InteractWithObject(IPlayer player, IBase obj) {
			return Interact(player);
		}

		private void Deploy(Placement placement) {
			_deployedAnchorGameObject.SetActive(true);
			// Raises the anchor 0.9 above the ground point. For example, a hit at y = -20 puts it
			// at y = -19.1.
			_deployedAnchorTransform.position = placement.Position + new Vector3(0, 0.9f, 0);
			_deployedAnchorTransform.rotation = placement.Rotation;
			_deployedAnchorTransform.parent = transform.parent.parent;

			_deployedAnchorRope.gameObject.SetActive(true);
			_packedAnchorTransform.gameObject.SetActive(false);

			// Anchoring stops wind from pushing the raft and sets its buoyancy dampening to 0.7.
			RaftStructure.StructureBuoyancy.EnableWind(false);
			RaftStructure.StructureBuoyancy.SetDampening(0.7f);
			
			// Guards the count when Deploy runs again on an already deployed anchor, as it does
			// from OnTransformSerialisationIdChanged.
			if (!_deployed) {
				_raftStructure.AnchorsDeployed++;
			}
			_deployed = true;

			OnDeploy?.Invoke();
		}

		public void Retrieve() {
			_deployedAnchorGameObject.SetActive(false);
			_deployedAnchorTransform.parent = _deployedAnchorGameObject.transform;
			_deployedAnchorTransform.localPosition = Vector3.zero;
			
			_deployedAnchorRope.gameObject.SetActive(false);
			_packedAnchorTransform.gameObject.SetActive(true);
			
			_deployed = false;
			_raftStructure.AnchorsDeployed--;
			// Reaches zero only when the last deployed anchor on the raft is retrieved. Only then
			// are constraints cleared, wind re-enabled and dampening reset.
			if (_raftStructure.AnchorsDeployed <= 0) {
				RaftStructure.StructureBuoyancy.Rigidbody.constraints = RigidbodyConstraints.None;
				RaftStructure.StructureBuoyancy.EnableWind(true);
				RaftStructure.StructureBuoyancy.ResetDampening();
			}

			OnRetrieve?.Invoke();
		}
		
		/// <summary>
		/// With no world instance, dropping is always allowed. Otherwise the ground must be below
		/// ocean level and no lower than -100. For example, with the ocean at 0, a height of -30
		/// passes, while 5 and -150 fail.
		/// </summary>
		private bool CanDeploy() {
			if (Singleton<StrandedWorld>.Instance == null) {
				return true;
			}

			float height = Singleton<StrandedWorld>.Instance.GetHeight(transform.position);
			if (height < Ceto.Ocean.Instance.level && height >= -100.0f) {
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Casts 100 units down against the terrain layers and tilts the anchor to the surface
		/// normal. On a miss it falls back to a point 15 units below, kept upright.
		/// </summary>
		private Placement GetAnchorPlacement(Vector3 position) {
			if (Physics.Raycast(position, Vector3.down, out RaycastHit hit, 100.0f, (1 << Layers.TERRAIN | 1 << Layers.TERRAIN_OBJECTS))) {
				return new Placement {
					Position = hit.point, 
					Rotation = Quaternion.LookRotation(Vector3.forward, hit.normal)
				};
			}

			return new Placement {
				Position = position - Vector3.up * 15.0f, 
				Rotation = Quaternion.LookRotation(Vector3.forward, Vector3.up)
			};
		}
		
		public override void OnTransformSerialisationIdChanged() {
			base.OnTransformSerialisationIdChanged();

			// Only non-master peers with a deployed anchor re-place it after the transform id
			// changes.
			if (Game.Mode.IsMaster() || !_deployed) {
				return;
			}
			
			Deploy(GetAnchorPlacement(transform.position));
		}

		public override Serialization.Json.JObject Save() {
			Serialization.Json.JObject data = base.Save();
			
			data.AddField("Deployed", _deployed);
			
			return data;
		}
		
		public override void Load(Serialization.Json.JObject data) {
			base.Load(data);

			// Deferred onto the level loader's list instead of deploying inside Load itself.
			if (data.GetField("Deployed").GetValue<bool>()) {
				LevelLoader.CurrentLoader.DeferredLoading.Add(() => {
					Deploy(GetAnchorPlacement(transform.position));
				});
			}
		}
	}
}
