/*
 * Models one log of a felled palm that stays joined to its neighbours above and below until hits
 * break the links one at a time. While joined, a log can't be picked up, and none can be dragged
 * while another log in its chain is being dragged. Collision-ignore changes also apply to its
 * direct neighbours. Only a fully free log takes real destruction: it splits, or is destroyed if
 * it has no Splitting component. Save and Load persist the links by reference id and rebuild the
 * upward joint after loading.
 */
using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;
namespace Prinelix
{
	public class InteractiveObject_PALM_LOG : InteractiveObject
	{
		[SerializeField]
		[PREFAB_PROCESSOR_GetComponent]
		private Splitting _splitting;
		private FixedJoint _fixedJoint;
		private InteractiveObject_PALM_LOG _connectedAboveLog;
		private InteractiveObject_PALM_LOG _connectedBelowLog;
		/// <summary>
		/// Falls back to any FixedJoint already on the object when no joint is cached, such as
		/// after the cached one was destroyed.
		/// </summary>
		public FixedJoint FixedJoint
		{
			get
			{
				if (!_fixedJoint)
				{
					_fixedJoint = GetComponent<FixedJoint>();
				}
				return _fixedJoint;
			}
			set
			{
				_fixedJoint = value;
			}
		}
		public InteractiveObject_PALM_LOG ConnectedAboveLog
		{
			get
			{
				return _connectedAboveLog;
			}
			set
			{
				_connectedAboveLog = value;
			}
		}
		public InteractiveObject_PALM_LOG ConnectedBelowLog
		{
			get
			{
				return _connectedBelowLog;
			}
			set
			{
				_connectedBelowLog = value;
			}
		}
		/// <summary>
		/// Walks the whole chain in both directions; any log already being dragged blocks this one.
		/// </summary>
		public override bool CanDrag
		{
			get
			{
				for (InteractiveObject_PALM_LOG connectedAboveLog = ConnectedAboveLog; connectedAboveLog != null; connectedAboveLog = connectedAboveLog.ConnectedAboveLog)
				{
					if (connectedAboveLog.IsDragging)
					{
						return false;
					}
				}
				for (InteractiveObject_PALM_LOG connectedBelowLog = ConnectedBelowLog; connectedBelowLog != null; connectedBelowLog = connectedBelowLog.ConnectedBelowLog)
				{
					if (connectedBelowLog.IsDragging)
					{
						return false;
					}
				}
				return base.CanDrag;
			}
		}
		protected override void Start()
		{
			base.Start();
			if (LevelLoader.IsLoading())
			{
				return;
			}
			CheckSeperated();
		}
		public override void OnCustomMapLoaded()
		{
			base.OnCustomMapLoaded();
			CheckSeperated();
		}
		public override void DisableCollisionsWithCollider(Collider collider)
		{
			base.DisableCollisionsWithCollider(collider);
			// Only the direct neighbours are covered, not the rest of the chain.
			if ((bool)_connectedAboveLog)
			{
				for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
				{
					Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider);
				}
			}
			if ((bool)_connectedBelowLog)
			{
				for (int j = 0; j < _connectedBelowLog.AllColliders.Length; j++)
				{
					Physics.IgnoreCollision(_connectedBelowLog.AllColliders[j], collider);
				}
			}
		}
		public override void EnableCollisionsWithCollider(Collider collider)
		{
			base.EnableCollisionsWithCollider(collider);
			if ((bool)_connectedAboveLog)
			{
				for (int i = 0; i < _connectedAboveLog.AllColliders.Length; i++)
				{
					Physics.IgnoreCollision(_connectedAboveLog.AllColliders[i], collider, ignore: false);
				}
			}
			if ((bool)_connectedBelowLog)
			{
				for (int j = 0; j < _connectedBelowLog.AllColliders.Length; j++)
				{
					Physics.IgnoreCollision(_connectedBelowLog.AllColliders[j], collider, ignore: false);
				}
			}
		}
		public override void Damage(float damage, IBase damager)
		{
			IPickupable pickupable = damager as IPickupable;
			if (!PrinelixTeam.IsNullOrDestroyed(pickupable))
			{
				BaseUtilities.DoPlayerDamageMultipliers_Harvesting(ref damage, pickupable);
			}
			base.Damage(damage, damager);
		}
		public override void Destroy()
		{
			// A free log takes normal harvest destruction: experience, projectile cleanup, then
			// split or plain destroy.
			if (!_connectedAboveLog && !_connectedBelowLog)
			{
				BaseUtilities.DoPlayerDamageExperience_Harvesting(base.OriginalHealthPoints, base.LastPlayerIdToDamageThis);
				base.transform.CheckForProjectilesInChildren();
				if (_splitting != null)
				{
					_splitting.Split();
				}
				else
				{
					base.Destroy();
				}
			}
			else
			{
				// A connected log is never destroyed. Its health is refilled and one link breaks,
				// the upper one first. With links both ways, a first lethal hit frees it from
				// above and a second frees it from below.
				base.HealthPoints = base.OriginalHealthPoints;
				if (_connectedAboveLog != null)
				{
					if (_connectedAboveLog.ConnectedBelowLog != null)
					{
						_connectedAboveLog.ConnectedBelowLog = null;
					}
					// The joint to the log above lives on this log, so removing it breaks the
					// upward connection.
					if ((bool)_fixedJoint)
					{
						PrinelixTeam.Destroy(_fixedJoint);
					}
					_connectedAboveLog.CheckSeperated();
					// Called while the link field is still set, so the walk also reaches the log
					// just released.
					AwakePhysicsIfDragged();
					_connectedAboveLog = null;
				}
				else if (_connectedBelowLog != null)
				{
					// The joint to the log below lives on that log, so that log's joint is
					// destroyed instead.
					if ((bool)_connectedBelowLog.FixedJoint)
					{
						PrinelixTeam.Destroy(_connectedBelowLog.FixedJoint);
					}
					_connectedBelowLog.ConnectedAboveLog = null;
					_connectedBelowLog.CheckSeperated();
					AwakePhysicsIfDragged();
					_connectedBelowLog = null;
				}
				CheckSeperated();
			}
		}
		/// <summary>
		/// A fully unlinked log becomes pickable and gets full health back; any remaining link
		/// keeps it unpickable.
		/// </summary>
		public void CheckSeperated()
		{
			if (_connectedAboveLog == null && _connectedBelowLog == null)
			{
				CanPickUp = true;
				base.HealthPoints = base.OriginalHealthPoints;
			}
			else
			{
				CanPickUp = false;
			}
		}
		/// <summary>
		/// If any log in the chain is being dragged, a small downward impulse of 0.1 is applied to
		/// each log above and below, so they react to the change. Exceptions raised while walking
		/// the chain are discarded.
		/// </summary>
		private void AwakePhysicsIfDragged()
		{
			try
			{
				bool anyDragging = false;
				for (InteractiveObject_PALM_LOG connectedAboveLog = this; connectedAboveLog != null; connectedAboveLog = connectedAboveLog._connectedAboveLog)
				{
					if (connectedAboveLog.IsDragging)
					{
						anyDragging = true;
						break;
					}
				}
				if (!anyDragging)
				{
					for (InteractiveObject_PALM_LOG log = _connectedBelowLog; log != null; log = log._connectedBelowLog)
					{
						if (log.IsDragging)
						{
							anyDragging = true;
							break;
						}
					}
				}
				if (anyDragging)
				{
					for (InteractiveObject_PALM_LOG connectedAboveLog = _connectedAboveLog; connectedAboveLog != null; connectedAboveLog = connectedAboveLog._connectedAboveLog)
					{
						connectedAboveLog.rigidbody.AddForce(Vector3.up * -0.1f, ForceMode.Impulse);
					}
					for (InteractiveObject_PALM_LOG log = _connectedBelowLog; log != null; log = log._connectedBelowLog)
					{
						log.rigidbody.AddForce(Vector3.up * -0.1f, ForceMode.Impulse);
					}
				}
			}
			catch (Exception)
			{
			}
		}
		public override JObject Save()
		{
			JObject jObject = base.Save();
			if (_connectedAboveLog != null)
			{
				jObject.AddField("ConnectedAboveLog", JSerializer.Serialize(_connectedAboveLog.ReferenceId.ToString()));
			}
			if (_connectedBelowLog != null)
			{
				jObject.AddField("ConnectedBelowLog", JSerializer.Serialize(_connectedBelowLog.ReferenceId.ToString()));
			}
			return jObject;
		}
		public override void Load(JObject data)
		{
			// Held kinematic while loading so physics doesn't move the log before its joints are
			// rebuilt.
			if (rigidbody != null)
			{
				rigidbody.isKinematic = true;
			}
			base.Load(data);
			JObject aboveField = data.GetField("ConnectedAboveLog");
			if (aboveField != null)
			{
				MiniGuid connectedAboveLogData = aboveField.GetValue<string>().ToMiniGuid();
				// Deferred so the neighbour exists. Only the above link recreates a FixedJoint,
				// since the joint always lives on the lower log.
				LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
				{
					InteractiveObject_PALM_LOG aboveLog = MultiplayerMng.FindObject<InteractiveObject_PALM_LOG>(connectedAboveLogData);
					if (aboveLog != null)
					{
						_connectedAboveLog = aboveLog;
						_fixedJoint = base.gameObject.AddComponent<FixedJoint>();
						_fixedJoint.connectedBody = _connectedAboveLog.rigidbody;
					}
					else
					{
						Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding above log.");
					}
				});
			}
			JObject belowField = data.GetField("ConnectedBelowLog");
			if (belowField != null)
			{
				MiniGuid connectedBelowLogData = belowField.GetValue<string>().ToMiniGuid();
				LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
				{
					InteractiveObject_PALM_LOG belowLog = MultiplayerMng.FindObject<InteractiveObject_PALM_LOG>(connectedBelowLogData);
					if (belowLog != null)
					{
						_connectedBelowLog = belowLog;
					}
					else
					{
						Debug.LogError("InteractiveObject_PALM_LOG::LoadLevel:: Error finding below log.");
					}
				});
			}
			// Pickup is blocked at once, before the deferred lookups run, for any log saved with a
			// link.
			if (aboveField != null || belowField != null)
			{
				CanPickUp = false;
			}
		}
	}
}
