/*
 * Moves a fired projectile and resolves what it hits. Each physics step, while not stuck, it turns
 * the body to face its velocity. Only on the thrower's owning side does it then cast ahead with
 * the configured collision detection and, if that misses, with random auto-aim rays. The hit
 * collider's physic material makes the projectile stick, break, or break while dealing damage,
 * raising Stuck or Broken. In multiplayer, hits are posted as messages, and receiving peers queue
 * them and replay one per FixedUpdate. Initialize must supply the projectile before the first hit,
 * Fire starts a flight and Reset readies the component for reuse.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using Renmelia;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Prinelix
{
	public class ProjectileMovement : MonoBehaviour
	{
		public static bool DEBUG_COLLISION = false;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Rigidbody _rigidbody;
		/// <summary>
		/// Falls back to GetComponent when the serialized reference is null and caches the result.
		/// </summary>
		public Rigidbody Rigidbody => _rigidbody == null ? _rigidbody = GetComponent<Rigidbody>() : _rigidbody;
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Collider _collider;
		[SerializeField]
		private ProjectileCollisionDetectionBase _collisionDetection;
		[SerializeField]
		private LayerMask _collisionLayermask, _autoAimLayermask;
		[SerializeField]
		private GameObject _impactParticle, _gib;
		[SerializeField]
		private float _projectileHead;
		[SerializeField]
		private float _projectileAutoAimRadius;
		[SerializeField]
		[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
		private int _projectileAutoAimSamples = 8;
		[SerializeField]
		private float _projectileDamage;
		[SerializeField]
		private TrailRenderer _trailRenderer;

		/// <summary>
		/// Set by Fire and cleared by Reset; collision checks run only while it is non-null and
		/// reports IsOwner.
		/// </summary>
		protected IPlayer _thrower;
		public IPlayer Thrower;

		public IBase AttachedBase { get; set; }

		private Crafting.IProjectile _projectile;

		/// <summary>
		/// Filled by ReplicateHandleCollision.OnPeer; FixedUpdate executes at most one entry per
		/// step, so a burst of messages is spread over several steps.
		/// </summary>
		private Queue<ReplicateHandleCollision> _replicatedCollissions = new Queue<ReplicateHandleCollision>();

		public event Action<ProjectileMovement, IProjectileEventData> Stuck;
		public event Action<ProjectileMovement, IProjectileEventData> Broken;

		/// <summary>
		/// Once true, FixedUpdate stops rotating the body and stops looking for hits.
		/// </summary>
		private bool _isStuck;

		private void Awake()
		{
			// The trail stays under the shared trail container until Fire attaches it to the
			// projectile.
			_trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, worldPositionStays: false);
			_trailRenderer.transform.localPosition = Vector3.zero;
		}

		public void Initialize(Crafting.IProjectile projectile)
		{
			_projectile = projectile;
		}

		private void OnDestroy()
		{
			Stuck = null;
			Broken = null;
			if (_trailRenderer != null)
			{
				// The trail can sit outside this object's hierarchy, so it is destroyed
				// explicitly.
				_trailRenderer.gameObject.Destroy();
			}
		}

		public void Fire(IPlayer player)
		{
			// During flight, hits come from the casts in CheckCollision; the collider is enabled
			// again when the projectile sticks or is Reset.
			_collider.enabled = false;
			_thrower = player;
			_trailRenderer.transform.SetParent(transform, worldPositionStays: false);
			_trailRenderer.transform.localPosition = Vector3.zero;
			// Clears points from any previous flight so the trail starts at the launch point.
			_trailRenderer.Clear();

			SetupMultiplayerLaunch(fire: true);
		}

		/// <summary>
		/// Does nothing in single player. On launch, the body becomes dynamic with gravity and the
		/// parent id is cleared. On a stick or break, it becomes kinematic without gravity and the
		/// parent id is taken from the current parent. _projectile must be a SaveablePrefab or the
		/// cast throws.
		/// </summary>
		private void SetupMultiplayerLaunch(bool fire)
		{
			if (!Game.Mode.IsMultiplayer())
			{
				return;
			}

			Rigidbody.isKinematic = !fire;
			Rigidbody.useGravity = fire;

			((SaveablePrefab)_projectile).ParentId = fire
				? TransformId.Unknown
				: MPExtensions.GetTransfromId(gameObject.transform.parent);
		}

		/// <summary>
		/// Restores the collider and clears the thrower, the stuck flag and the attached base;
		/// physics settings and the trail's parent are left unchanged.
		/// </summary>
		public void Reset()
		{
			_collider.enabled = true;
			_thrower = null;
			_isStuck = false;
			AttachedBase = null;
		}

		private void Update()
		{
			if (_isStuck || Rigidbody == null)
			{
				return;
			}
		}

		private void FixedUpdate()
		{
			if (_isStuck || Rigidbody == null)
			{
				return;
			}

			// Skips near-zero velocity, for which LookRotation has no direction to face.
			if (Rigidbody.velocity.magnitude > 0.001f)
			{
				Rigidbody.MoveRotation(Quaternion.LookRotation(Rigidbody.velocity));
			}

			// Only the owning side detects hits; other peers learn of them from the messages
			// posted below.
			if (_thrower != null && _thrower.IsOwner)
			{
				CheckCollision((position, hit) =>
				{
					Vector3 point = hit.point;
					Collider collider = hit.collider;
					Rigidbody rigidbody = hit.rigidbody;

					PhysicMaterialPenetration materialPenetration = GetPenetration(collider);
					// For a sticking hit, the body moves to the cast's origin, which for an
					// auto-aim sample is the offset position, so the stick pose is measured from
					// the ray that hit.
					if (materialPenetration == PhysicMaterialPenetration.STICK)
					{
						Rigidbody.position = position;
					}

					if (Game.Mode.IsMultiplayer())
					{
						// Sticking into Interactive_FISHES is resolved locally on each side
						// instead of through ReplicateHandleCollision. Only a client posts a
						// ReplicateLocalFaunaStick, with the pose computed from the same point
						// that HandleCollision uses.
						if (PhysicMaterialPenetration.STICK == materialPenetration && GetAttachedBase(collider, rigidbody) is Interactive_FISHES)
						{
							if (Game.Mode.IsClient())
							{
								GetPositionAndForward(point, out var projectilePosition, out var projectileForward);

								var replicateStick = new ReplicateLocalFaunaStick()
								{
									Projectile = (ProjectileObject)_projectile,
									Point = point,
									Material = (byte)GetMaterial(collider),
									ProjectilePosition = projectilePosition,
									ProjectileForward = projectileForward
								};
								replicateStick.Post();
							}
							HandleCollision(rigidbody, collider, point);
							return;
						}

						// Non-replicable hit objects are sent as null. A null collider makes
						// GetPenetration return BREAK, so such a hit breaks the projectile here as
						// well as on peers.
						collider = collider.IsReplicable() ? collider : null;
						rigidbody = rigidbody.IsReplicable() ? rigidbody : null;
						ReplicatedHandleCollision(rigidbody, collider, point);
						return;
					}

					HandleCollision(rigidbody, collider, point);
				});
			}

			if (_replicatedCollissions.Count > 0)
			{
				_replicatedCollissions.Dequeue().Execute(this);
			}
		}

		/// <summary>
		/// Finds the first hit in the direction of travel and passes it, with the ray origin, to
		/// onCollision. The direction is the normalized velocity, or transform.forward when the
		/// body is almost still. Ray length scales with the physics step: with fixedDeltaTime 0.02
		/// and _projectileHead 0.5, it is 0.5 * 2.4 = 1.2 units. The configured detector is tried
		/// first with _collisionLayermask. Only on a miss are up to _projectileAutoAimSamples
		/// raycasts made with _autoAimLayermask, each from an origin offset randomly within plus or
		/// minus _projectileAutoAimRadius on the plane perpendicular to the direction.
		/// </summary>
		private void CheckCollision(Action<Vector3, RaycastHit> onCollision)
		{
			var velocity = Rigidbody.velocity.magnitude < 0.001f
				? transform.forward
				: Rigidbody.velocity.normalized;
			var rigidbodyRotation = Quaternion.LookRotation(velocity);
			var distanceRay = _projectileHead * (Time.fixedDeltaTime * 120);
			if (_collisionDetection.CheckCollisions(
				new Ray(
					Rigidbody.position, 
					velocity), 
				out var hit, 
				distanceRay, _collisionLayermask.value))
			{
				onCollision(Rigidbody.position, hit);
				return;
			}

			for (int i = 0; i < _projectileAutoAimSamples; i++)
			{
				var offset = Vector3.zero;
				offset.x = UnityEngine.Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);
				offset.y = UnityEngine.Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);
				var position = Rigidbody.position + (rigidbodyRotation * offset);
				if (Physics.Raycast(
					new Ray(position, 
					velocity), 
					out var hitInfo, 
					distanceRay, 
					_autoAimLayermask.value))
				{
					onCollision(position, hitInfo);
					return;
				}
			}
		}

		/// <summary>
		/// Posts the collision only when HandleCollision resolved it; the message carries the local
		/// pose after handling so peers can match it.
		/// </summary>
		private void ReplicatedHandleCollision(Rigidbody rigidbody, Collider collider, Vector3 point)
		{
			if (HandleCollision(rigidbody, collider, point) && Game.Mode.IsMultiplayer())
			{
				var replicateCollsion = new ReplicateHandleCollision()
				{
					Projectile = GetComponent<SaveablePrefab>(),
					ProjectilePosition = transform.localPosition,
					ProjectileRotation = transform.localRotation,
					Rigidbody = rigidbody,
					Collider = collider,
					Point = point
				};
				replicateCollsion.Post();
			}
		}

		/// <summary>
		/// Returns true when the material's penetration is STICK, BREAK or BREAK_DAMAGE; any other
		/// value changes nothing and returns false.
		/// </summary>
		private bool HandleCollision(Rigidbody rigidbody, Collider collider, Vector3 point)
		{
			var type = PhysicMaterialUtility.GetPhysicMaterialType(collider?.sharedMaterial?.name);

			var eventData = new ProjectileEventDataVal(point, type);
			var penetration = GetPenetration(collider);
			if(DEBUG_COLLISION)
			{
				StrandedWorld.AddDebugAxis(point, transform.rotation, $"R {rigidbody?.name}\nC {collider?.name}\nP {penetration}");
			}

			if (penetration == PhysicMaterialPenetration.STICK)
			{
				SetupMultiplayerLaunch(fire: false);

				_isStuck = true;
				// Momentum is captured before the velocity is zeroed; it is applied as an impulse
				// to the hit rigidbody only if an attached base was found.
				var attachForce = Rigidbody.mass * Rigidbody.velocity;
				Rigidbody.velocity = Vector3.zero;

				GetPositionAndForward(point, out var position, out var forward);
				transform.position = position;
				transform.forward = forward;

				AttachedBase = GetAttachedBase(collider, rigidbody);
				// The collider is non-null here, because a null collider yields BREAK.
				var projectileHit = new ProjectileHit(
					collider.transform, AttachedBase);
				_projectile.Pierce(projectileHit);

				if (!AttachedBase.IsNullOrDestroyed())
				{
					rigidbody?.AddForce(attachForce, ForceMode.Impulse);
					var shootable = AttachedBase.transform.GetComponent<Shootable>();
					if (shootable)
					{
						shootable.Shot?.Invoke(
							new DamageUnityEventArgs(
								_projectileDamage, _projectile as IBase));
					}
				}

				// With worldPositionStays true, the trail stays where it was drawn as it detaches
				// from the stuck projectile.
				_trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, true);
				_collider.enabled = true;

				Stuck?.Invoke(this, eventData);
				return true;
			}
			else if (penetration == PhysicMaterialPenetration.BREAK)
			{
				// Broken fires before the gib spawns and the object is destroyed through
				// MultiplayerMng with a SAFE delay.
				SetupMultiplayerLaunch(fire: false);

				Broken?.Invoke(this, eventData);
				var gib = Instantiate(_gib, 
					transform.position, 
					transform.rotation);
				MultiplayerMng.Destroy(
					gameObject.GetComponent<SaveablePrefab>(),
					DestroyDelay.SAFE);
				return true;
			}
			else if (penetration == PhysicMaterialPenetration.BREAK_DAMAGE)
			{
				SetupMultiplayerLaunch(fire: false);

				Broken?.Invoke(this, eventData);
				// Unlike STICK, the impulse and the Shootable lookup use the hit rigidbody
				// directly, with no attached-base search, and the gib is optional.
				Vector3 attachForce = Rigidbody.mass * Rigidbody.velocity;
				rigidbody?.AddForce(attachForce, ForceMode.Impulse);
				var shootable = rigidbody?.GetComponent<Shootable>();
				if (shootable)
				{
					shootable.Shot?.Invoke(
						new DamageUnityEventArgs(
							_projectileDamage, _projectile as IBase));
				}
				if(_gib != null)
				{
					var gib = Instantiate(
						_gib, 
						transform.position, 
						transform.rotation);
				}
				MultiplayerMng.Destroy(
					gameObject.GetComponent<SaveablePrefab>(),
					DestroyDelay.SAFE);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Places the projectile so its head ends at the hit point: from (0,0,0) to a hit at
		/// (0,0,2) with _projectileHead 0.5, forward is (0,0,1) and position is (0,0,1.5).
		/// </summary>
		private void GetPositionAndForward(Vector3 hitPoint, out Vector3 position, out Vector3 forward)
		{
			Vector3 hitDirection = (hitPoint - Rigidbody.position).normalized;
			position = hitPoint - hitDirection * _projectileHead;
			forward = hitDirection;
		}

		/// <summary>
		/// Searches the collider, then the rigidbody, then a RagdollChild's InteractiveObject; the
		/// result may still be null or destroyed.
		/// </summary>
		private IBase GetAttachedBase(Collider collider, Rigidbody rigidbody)
		{
			IBase attachedBase = collider.GetInterface<IBase>();
			if (attachedBase.IsNullOrDestroyed() && rigidbody != null)
			{
				attachedBase = rigidbody.GetInterface<IBase>();
				if (attachedBase.IsNullOrDestroyed())
				{
					var ragdollChild = rigidbody.GetComponent<RagdollChild>();
					if (ragdollChild != null)
					{
						attachedBase = ragdollChild.InteractiveObject;
					}
				}
			}

			return attachedBase;
		}

		private PhysicMaterialPenetration GetPenetration(Collider collider)
		{
			if (collider == null)
			{
				return PhysicMaterialPenetration.BREAK;
			}
			// Otherwise, the penetration is looked up by the shared material's name.
			return PhysicMaterialUtility.GetPenetration(collider.sharedMaterial?.name);
		}

		private PhysicMaterial GetMaterial(Collider collider)
		{
			if (!collider.IsNullOrDestroyed())
			{
				return PhysicMaterialUtility
					.GetPhysicMaterialType(collider.sharedMaterial?.name);
			}
			// Used for the fauna message, which carries the material as a byte; a missing or
			// destroyed collider reports ROCK.
			return PhysicMaterial.ROCK;
		}

		/// <summary>
		/// Sent by the owner after a resolved collision. OnPeer only queues it on the receiving
		/// projectile. Execute runs in FixedUpdate, repeats HandleCollision with the sent objects,
		/// then overwrites the local pose with the sender's.
		/// </summary>
		private class ReplicateHandleCollision : MultiplayerMessage
		{
			[Replicate]
			public SaveablePrefab Projectile;

			[Replicate]
			public Vector3 ProjectilePosition;
			[Replicate]
			public Quaternion ProjectileRotation;

			[Replicate]
			public Rigidbody Rigidbody;
			[Replicate]
			public Collider Collider;

			[Replicate]
			public Vector3 Point;

			public override void OnPeer()
			{
				var projectileMovement = Projectile.GetComponent<ProjectileMovement>();
				projectileMovement._replicatedCollissions.Enqueue(this);
			}

			public void Execute(ProjectileMovement movement)
			{
				movement.HandleCollision(Rigidbody, Collider, Point);
				Projectile.transform.localPosition = ProjectilePosition;
				Projectile.transform.localRotation = ProjectileRotation;
			}
		}

		/// <summary>
		/// Reproduces a fish stick on peers without calling HandleCollision. It freezes the body,
		/// applies the sender's pose and calls LocalFaunaPierce. It then turns the collider on,
		/// parks the trail and raises Stuck.
		/// </summary>
		private class ReplicateLocalFaunaStick : MultiplayerMessage
		{
			[Replicate]
			public ProjectileObject Projectile;

			[Replicate]
			public Vector3 ProjectilePosition;
			[Replicate]
			public Vector3 ProjectileForward;

			[Replicate]
			public Vector3 Point;
			[Replicate]
			public byte Material;

			public override void OnPeer()
			{
				var movement = Projectile.GetComponent<ProjectileMovement>();
				movement.SetupMultiplayerLaunch(fire: false);
				var eventData = new ProjectileEventDataVal(Point, (PhysicMaterial)Material);
				Projectile.transform.position = ProjectilePosition;
				Projectile.transform.forward = ProjectileForward;
				Projectile.LocalFaunaPierce();

				movement._isStuck = true;
				movement.Rigidbody.isKinematic = true;
				movement.Rigidbody.velocity = Vector3.zero;

				movement._trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, true);
				movement._collider.enabled = true;

				movement.Stuck?.Invoke(movement, eventData);
			}
		}
	}
}
