/*
 * Makes a food item that can also go through the crafting placement flow. Awake caches the ghost
 * object's renderer and mesh for the ghost preview during placement. Most ICraftable members are
 * empty or return fixed values, so placement and crafting have no effect beyond invoking the
 * serialized crafted event.
 */
using Prinelix.Events;
using static Prinelix.Player;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
using UnityEngine.Serialization;

namespace Prinelix.Crafting
{
	public class ConstructionObject_WATERBOTTLE : InteractiveObject_FOOD, ICraftable
	{
		[SerializeField] private GhostCollider.ColliderType _colliderType;
		[SerializeField] private bool   _craftImmediate;
		[SerializeField] private GameObject _ghostObject;
		/// <summary>
		/// Filled once in Awake from the ghost object's MeshFilter.
		/// </summary>
		private Mesh            _ghostMesh;
		private Renderer        _ghostRenderer;

		public int CreatorId { get; set; }

		public GhostCollider.ColliderType ColliderType	{ get { return _colliderType; } }
		public bool CraftImmediate						{ get { return _craftImmediate; } }
		public Mesh		 GhostMesh						{ get { return _ghostMesh; } }
		/// <summary>
		/// Reads the cached renderer's shared materials on every access.
		/// </summary>
		public Material[]GhostMaterials					{ get { return _ghostRenderer.sharedMaterials; } }

		public float PlacingDistance					{ get { return _placingDistance; } }
		public bool CanPlace							{ get { return _canPlace; } set { _canPlace = value; } }

		[SerializeField]
		private float _placingDistance = 4f;
		[SerializeField] private bool _canPlace;

		/// <summary>
		/// _ghostObject must carry both a Renderer and a MeshFilter, or the lookups here fail.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_ghostRenderer = _ghostObject.GetComponent<Renderer>();
			_ghostMesh = _ghostObject.GetComponent<MeshFilter>().sharedMesh;
		}

		#region ICraftable Methods

		public void OnBeginCrafting() {	}

		/// <summary>
		/// Proximity always reports false, while both placing checks always report success.
		/// </summary>
		public bool CheckProximity(Transform ghost) { return false;	}

		public void Place() { }

		public bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation) { return true; }

		public bool ReplicantPlacing(Transform ghost, PrinelixRay ray, float yRotation) { return true; }

        /// <summary>
        /// FormerlySerializedAs keeps the event data that was saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("_onCrafted")]
		[SerializeField]
		[HideInInspector]
		private InteracterUnityEvent _crafted;

		/// <summary>
		/// The null-conditional call makes this a no-op when no event is assigned.
		/// </summary>
		public void OnCrafted(IPlayer player) { _crafted?.Invoke(player); }
		
		#endregion
	}
}
