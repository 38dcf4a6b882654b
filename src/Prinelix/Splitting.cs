/*
 * Breaks an object into child prefabs, either on a collision that is hard enough or on a manual
 * call, depending on the mode. Only the master spawns the pieces: it places each prefab's quantity
 * on a ring around the splitting axis, can nudge spawn points out of overlapping objects, orients
 * the pieces and pushes them outward or up. Every caller then raises Splat and destroys the
 * original. CanSplit is cleared at the start of a split, so an object splits at most once.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;
using System.Linq;
using Renmelia;

namespace Prinelix
{
	public class Splitting : MonoBehaviour
	{
		public bool CanSplit { get; private set; } = true;

		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		Rigidbody _rigidbody;

		[FormerlySerializedAs("_splittingRadius"), SerializeField]
		float _splittingDistance = 0.5f;

		[SerializeField]
		SplittingPrefab[] _splittingPrefabs;

		[SerializeField]
		SplittingAxisSpace _splittingAxisSpace;

		[SerializeField]
		SplittingPrefabForward _splittingPrefabForward;

		[SerializeField]
		SplittingMode _splittingMode;

		[SerializeField]
		float _splittingImpactForce;

		[SerializeField]
		Vector3 _splittingAxis = new Vector3(0, 1, 0);

		[SerializeField]
		bool _logAxisFix;

		[SerializeField, Tooltip("Find a safe position for prefabs that would be spawned inside other objects (uses interactive_objects layer mask).")]
		bool _handleOriginCollisions = false;

		[SerializeField]
		bool _splittingExplosion = true;

		float _explosionRadius = 0.5f;
		float _impulse = 0;

		public BaseActionUnityEvent Splat;

		void OnCollisionEnter(Collision collision)
		{
			// Manual mode ignores collisions, and no split happens while a level is loading.
			if (_splittingMode == SplittingMode.Manual || !CanSplit || LevelLoader.IsLoading())
			{
				return;
			}

			_impulse = collision.relativeVelocity.magnitude;
			if (_impulse > _splittingImpactForce)
			{
				// The impulse passed on is the square root of the impact speed, e.g. a relative
				// speed of 16 gives 4.
				Split(Mathf.Sqrt(_impulse));
			}
		}

		// manual invoke
		public bool Split()
		{
			// Force mode refuses manual calls. A manual split uses a fixed impulse of 3 and
			// returns true, so Destroy skips its own removal.
			if (_splittingMode == SplittingMode.Force || !CanSplit)
			{
				return false;
			}
			Split(3);
			return true;
		}

		void Split(float impulse)
		{
			CanSplit = false;
			// CanSplit is cleared before this check, so an object without a prefab list never
			// splits and is not destroyed here.
			if (_splittingPrefabs == null)
			{
				return;
			}
			if (MPExtensions.IsMaster(Game.Mode))
			{
				int totalCount = _splittingPrefabs.Sum(prefab => prefab.Quantity);
				Quaternion rotation = _splittingAxisSpace == SplittingAxisSpace.Local ? transform.rotation : Quaternion.identity;
				// Each axis component is clamped to 0..1 and subtracted from 1; the default axis
				// (0,1,0) gives (1,0,1), a point in the plane around that axis.
				Vector3 offset = new Vector3(1f - Mathf.Clamp01(_splittingAxis.x), 1f - Mathf.Clamp01(_splittingAxis.y), 1f - Mathf.Clamp01(_splittingAxis.z));

				int aI = 0;
				for (int i = 0; i < _splittingPrefabs.Length; ++i)
				{
					for (int j = 0; j < _splittingPrefabs[i].Quantity; ++j)
					{
						// Spawn points are spread evenly over the total quantity of all prefabs,
						// e.g. 4 pieces sit at 0, 90, 180 and 270 degrees.
						float angle = (360.0f / totalCount) * aI++;
						Vector3 distance = rotation * (Quaternion.AngleAxis(angle, _splittingAxis) * offset * _splittingDistance);
						Vector3 position = transform.position + distance;

						if (_handleOriginCollisions)
						{
							int moveFailsafe = 5;
							float spCheckRadius = 0.5f;
							LayerMask finalLayerMask = GetPhysicsLayerMask(Layers.INTERACTIVE_OBJECTS);
							// At most five tries, each moving the point up one unit and, if it is
							// still blocked, one unit right; after five tries the last point is
							// used even if it is blocked.
							while (Physics.CheckSphere(position, spCheckRadius, finalLayerMask) && moveFailsafe > 0)
							{
								moveFailsafe--;
								position += Vector3.up;
								if (Physics.CheckSphere(position, spCheckRadius, finalLayerMask))
								{
									position += Vector3.right;
								}
							}
						}

						InteractiveObject io = MultiplayerMng.Instantiate<InteractiveObject>(_splittingPrefabs[i].Prefab.PrefabId, position, Quaternion.identity, MiniGuid.New());

						io.transform.forward = _splittingPrefabForward == SplittingPrefabForward.Parent ? transform.forward : (transform.position - position).normalized;
						if (_logAxisFix)
						{
							// Overrides the forward set just above by rotating the parent's
							// forward onto its up.
							io.transform.forward = Quaternion.FromToRotation(transform.forward, transform.up) * transform.forward;
						}
						if (io.rigidbody)
						{
							io.rigidbody.velocity = Vector3.zero;
							if (_splittingExplosion)
							{
								if (totalCount > 1)
								{
									Vector3 direction = io.transform.position - transform.position;
									Vector3 targetDir = (Vector3.up + direction).normalized;
									// This is zero unless the collision nudge moved the spawn
									// point outward, in which case the impulse is reduced.
									float dist = Mathf.Max(0f, direction.magnitude - distance.magnitude);
									// Force falls off with distance past the spawn ring and is zero
									// beyond the explosion radius, e.g. 0.25 of 0.5 gives half.
									if (dist < _explosionRadius)
									{
										io.rigidbody.AddForce(targetDir * impulse * (1 - dist / _explosionRadius), ForceMode.Impulse);
									}
								}
								else
								{
									// A single piece is simply popped straight up.
									io.rigidbody.AddForce(Vector3.up * impulse, ForceMode.Impulse);
								}
							}
						}
					}
				}
			}

			Splat?.Invoke(null, BaseActionEventData.Empty);

			// Runs on every caller after Splat, including callers that spawned no pieces.
			MultiplayerMng.Destroy(gameObject.GetComponent<SaveablePrefab>(), DestroyDelay.SAFE);
		}

		private LayerMask GetPhysicsLayerMask(int currentLayer)
		{
			int finalLayerMask = 0;
			// Sets a bit for each of the 32 layers that the physics matrix lets collide with the
			// given layer.
			for (int i = 0; i < 32; ++i)
			{
				if (!Physics.GetIgnoreLayerCollision(currentLayer, i))
				{
					finalLayerMask |= (1 << i);
				}
			}
			return (LayerMask)finalLayerMask;
		}

		enum SplittingPrefabForward
		{
			Parent,
			Radius
		}

		enum SplittingAxisSpace
		{
			Local,
			World
		}

		enum SplittingType
		{
			Radial,
			Stack
		}

		enum SplittingMode
		{
			Manual,
			Force,
			Any
		}

		[System.Serializable]
		public sealed class SplittingPrefab
		{
			public int Quantity;
			public InteractiveObject Prefab;
		}
	}
}
