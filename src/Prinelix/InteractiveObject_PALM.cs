/*
 * Grows a palm tree's fruit, takes chopping damage, and on destruction replaces itself with a
 * falling chain of log segments joined by fixed joints. Fruit is created once, from Start when no
 * level is loading or from OnCustomMapLoaded, and is kept in _fruits so Save, Load and the lop can
 * find it. When Destroy runs, Lop drops the fruit. On the master only, it spawns the segments,
 * links them and pushes the top one along the direction of the last hit. In multiplayer, the
 * master sends the segment ids in a ReplicateConnectTreeSegments message so each peer can build
 * the same joint chain once those objects exist there.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using Rewired;
using UnityEngine;
namespace Prinelix
{
	public class InteractiveObject_PALM : InteractiveObject
	{
		/// <summary>
		/// Vertical spacing between stacked segments; the code below writes the literal 2.03
		/// directly.
		/// </summary>
		private const float SEGMENT_OFFSET = 2.03f;
		[SerializeField]
		private int _treeNumber = 1;
		[SerializeField]
		private Transform _treeTrunk;
		[SerializeField]
		private InteractiveObject_FOOD _fruit;
		[SerializeField]
		private GameObject _fruitSpawnerPrefab;
		[SerializeField]
		private GameObject _stump;
		[SerializeField]
		private GameObject _landingSpot;
		/// <summary>
		/// Set from the damaging player's facing on each valid hit, then used to push both the
		/// fruit and the top segment when the tree falls.
		/// </summary>
		private Vector3 _fallDir;
		/// <summary>
		/// Fruit still hanging on this tree; entries leave through Fruit_Detached or are all
		/// dropped by DetachFruit.
		/// </summary>
		private List<InteractiveObject_FOOD> _fruits = new List<InteractiveObject_FOOD>();
		[HideInInspector]
		public BaseActionUnityEvent Lopped;
		protected override void Start()
		{
			base.Start();
			// While a level loads, fruit comes back through Load instead, so spawning here would
			// add a second set.
			if (LevelLoader.IsLoading())
			{
				return;
			}
			GenerateFruit();
		}
		public override void OnCustomMapLoaded()
		{
			base.OnCustomMapLoaded();
			GenerateFruit();
		}
		/// <summary>
		/// Spawns _treeNumber trunk segments plus one top segment, ordered bottom to top, each
		/// placed in this palm's local space and then unparented into the save container. For
		/// _treeNumber 3 the prefab indices are 0, 1, 2, and the heights are 1.638, 3.668 and
		/// 5.698. The top then sits at 1.65 + 2.03*3 = 7.74. For _treeNumber 2 the indices are 0
		/// and 2.
		/// </summary>
		private List<InteractiveObject_PALM_LOG> GenerateTreeSegments()
		{
			List<InteractiveObject_PALM_LOG> segments = new List<InteractiveObject_PALM_LOG>();
			float baseHeight = 1.638f;
			Vector3 localPosition = new Vector3(_treeTrunk.localPosition.x, baseHeight, _treeTrunk.localPosition.z);
			InteractiveObject_PALM_LOG segment = MultiplayerMng.Instantiate<InteractiveObject_PALM_LOG>(TreeManager.Instance.TreeSegments[0].PrefabId, MiniGuid.New());
			segment.transform.rotation = base.transform.rotation;
			// Parenting briefly lets a local offset and rotation be set relative to the tree;
			// clearing the parent afterwards keeps the resulting world pose.
			segment.transform.parent = base.transform;
			segment.transform.localPosition = localPosition;
			segment.transform.parent = null;
			segment.TransformParent = StrandedWorld.Instance.SaveDynamicContainer;
			segment.Parent();
			segments.Add(segment);
			if (_treeNumber != 1)
			{
				localPosition = new Vector3(_treeTrunk.localPosition.x, baseHeight + 2.03f, _treeTrunk.localPosition.z);
				int segmentPrefabIndex = 1;
				if (_treeNumber == 2)
				{
					segmentPrefabIndex = 2;
				}
				for (int i = 1; i < _treeNumber; i++)
				{
					segment = MultiplayerMng.Instantiate<InteractiveObject_PALM_LOG>(TreeManager.Instance.TreeSegments[segmentPrefabIndex].PrefabId, MiniGuid.New());
					segment.transform.rotation = base.transform.rotation;
					segment.transform.parent = base.transform;
					segment.transform.localPosition = localPosition;
					segment.transform.parent = null;
					segment.TransformParent = StrandedWorld.Instance.SaveDynamicContainer;
					segment.Parent();
					segments.Add(segment);
					localPosition += new Vector3(0f, 2.03f, 0f);
					segmentPrefabIndex = 2;
					if (_treeNumber == 4 && i == 3)
					{
						segmentPrefabIndex = 1;
					}
				}
			}
			InteractiveObject_PALM_LOG topSegment = MultiplayerMng.Instantiate<InteractiveObject_PALM_LOG>(TreeManager.Instance.TreeTopSegement.PrefabId, MiniGuid.New());
			topSegment.transform.rotation = base.transform.rotation;
			topSegment.transform.parent = base.transform;
			// The top uses local x and z of 0 rather than the trunk's offset, and its own base
			// height of 1.65.
			topSegment.transform.localPosition = new Vector3(0f, 1.65f + 2.03f * _treeNumber, 0f);
			topSegment.transform.parent = null;
			topSegment.TransformParent = StrandedWorld.Instance.SaveDynamicContainer;
			topSegment.Parent();
			segments.Add(topSegment);
			return segments;
		}
		private void GenerateFruit()
		{
			// Fruit already present, whether spawned earlier or reattached from a save, blocks a
			// second spawn.
			if (_fruits.Count != 0)
			{
				return;
			}
			// The spawner is raised with tree height: for _treeNumber 2 it sits at 1 + 4.06 =
			// 5.06.
			Vector3 localPosition = new Vector3(0f, 1f + 2.03f * _treeNumber, 0f);
			GameObject gameObject = UnityEngine.Object.Instantiate(_fruitSpawnerPrefab);
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = localPosition;
			// The count comes from a seed derived from the palm's world position, so a palm at the
			// same spot gets the same count. It is capped at 63 and can't exceed the spawner's
			// child count, because each fruit takes one child as its slot.
			int fruitCount = Mathf.Min(StrandedWorld.Instance.GenerateLocalSeed(base.transform.position).Range(1, gameObject.transform.childCount), 63);
			for (int i = 0; i < fruitCount; i++)
			{
				// Fruit ids come from the palm's id plus 1..n, so master and peers name the same
				// fruit identically.
				MiniGuid miniGuid = MiniGuid.NewFrom(base.ReferenceId, i + 1);
				Transform fruitPosition = gameObject.transform.GetChild(i);
				// Non-master peers don't instantiate fruit. They register a callback that attaches
				// the master's instance when the sync system delivers it.
				if (!Game.Mode.IsMaster())
				{
					MultiplayerZoneSync.Instance.LinkData(MultiplayerZoneSync.Usage.Palm, miniGuid, delegate(MultiplayerZoneSync.Command command)
					{
						AddFruit((InteractiveObject_FOOD)command.Instance, fruitPosition);
					});
				}
				else
				{
					AddFruit(MultiplayerMng.Instantiate<InteractiveObject_FOOD>(_fruit.PrefabId, fruitPosition.position, fruitPosition.rotation, miniGuid), fruitPosition);
				}
			}
			// The spawner is destroyed right away. Fruit that reaches a peer later finds its slot
			// transform destroyed, and AttachFruit then attaches with a null anchor.
			PrinelixTeam.Destroy(gameObject);
		}
		private void AddFruit(InteractiveObject_FOOD fruit, Transform fruitPosition)
		{
			fruit.transform.parent = null;
			fruit.TransformParent = StrandedWorld.Instance.SaveDynamicContainer;
			fruit.Parent();
			AttachFruit(fruit, fruitPosition);
		}
		public override void Damage(float damage, IBase damager)
		{
			// Only hits from a pickupable item whose owner is a player count. Hits made while that
			// player is climbing a ladder are ignored, as are all other damagers.
			IPickupable pickupable = damager as IPickupable;
			if (!PrinelixTeam.IsNullOrDestroyed(pickupable))
			{
				IPlayer playerFromId = PlayerUtilities.GetPlayerFromId(pickupable.OwnerId);
				if (!PrinelixTeam.IsNullOrDestroyed(playerFromId) && !playerFromId.Movement.ClimbingLadder)
				{
					BaseUtilities.DoPlayerDamageMultipliers_Harvesting(ref damage, pickupable);
					_fallDir = playerFromId.transform.forward;
					base.Damage(damage, damager);
					// Lifts the trunk by 0.15 times the fraction of original health this hit
					// removes: with 100 original health and 25 damage, 0.15 / (100/25) = 0.0375
					// units.
					Vector3 b = new Vector3(0f, 0.15f / (base.OriginalHealthPoints / damage), 0f);
					_treeTrunk.localPosition += b;
				}
			}
		}
		/// <summary>
		/// Base destruction is replaced by Lop after harvesting experience is granted to the last
		/// player who hit the tree.
		/// </summary>
		public override void Destroy()
		{
			BaseUtilities.DoPlayerDamageExperience_Harvesting(base.OriginalHealthPoints, base.LastPlayerIdToDamageThis);
			Lop();
		}
		private void Lop()
		{
			// The collider goes off before the segments spawn in the tree's space, so they don't
			// start inside it.
			GetComponent<BoxCollider>().enabled = false;
			DetachFruit();
			if (Game.Mode.IsMaster())
			{
				List<InteractiveObject_PALM_LOG> segments = GenerateTreeSegments();
				ReplicatedConnectTreeSegments(segments);
				// The list holds at least two segments (bottom and top), so 20/Count is at most 10
				// and the 10 floor decides the impulse.
				float impulse = Mathf.Max(10f, 20f / segments.Count);
				segments[segments.Count - 1].rigidbody.AddForce(_fallDir * impulse, ForceMode.Impulse);
			}
			// Players on a ladder belonging to this tree are taken off it, since the tree object
			// is about to be destroyed.
			Ladders ladder = GetComponentInChildren<Ladders>();
			if (ladder != null)
			{
				foreach (IPlayer player in PlayerRegistry.AllPlayers)
				{
					if (player.Movement.activeLadder == ladder)
					{
						player.Movement.ExitLadder();
					}
				}
			}
			// Moving the stump to the tree's parent keeps it alive when this game object is
			// destroyed below.
			_stump.transform.parent = base.transform.parent;
			base.transform.CheckForProjectilesInChildren();
			BaseActionUtilities.Populate(ActionEventData, this);
			Lopped?.Invoke(this, ActionEventData);
			PrinelixTeam.Destroy(base.gameObject);
		}
		/// <summary>
		/// Links a bottom-to-top list into a chain. Each entry except the last gets an above link
		/// and a FixedJoint to the next body. Each entry except the first gets a below link, and
		/// the final line after the loop sets the last one's. With 3 segments, joints go 0→1 and
		/// 1→2, and segment 2 gets its below link from segments[1]. A list of 0 or 1 entries is
		/// left unlinked.
		/// </summary>
		private static void ConnectTreeSegments(List<InteractiveObject_PALM_LOG> segments)
		{
			int linkedCount = 0;
			for (int i = 0; i < segments.Count - 1; i++)
			{
				InteractiveObject_PALM_LOG segment = segments[i];
				InteractiveObject_PALM_LOG connectedAboveLog = segments[i + 1];
				if (i > 0)
				{
					InteractiveObject_PALM_LOG connectedBelowLog = segments[i - 1];
					segment.ConnectedBelowLog = connectedBelowLog;
				}
				segment.ConnectedAboveLog = connectedAboveLog;
				FixedJoint joint = segments[i].gameObject.AddComponent<FixedJoint>();
				joint.connectedBody = connectedAboveLog.rigidbody;
				// Infinite break limits mean physics never separates the chain; links are only
				// removed when a log's Destroy removes them.
				joint.breakForce = float.PositiveInfinity;
				joint.breakTorque = float.PositiveInfinity;
				segment.FixedJoint = joint;
				linkedCount++;
			}
			if (linkedCount > 0)
			{
				InteractiveObject_PALM_LOG below = segments[linkedCount - 1];
				segments[linkedCount].ConnectedBelowLog = below;
			}
		}
		/// <summary>
		/// A null or destroyed slot attaches the fruit with no anchor. Otherwise the anchor copies
		/// the slot's current world pose.
		/// </summary>
		public void AttachFruit(InteractiveObject_FOOD fruit, Transform position)
		{
			if (PrinelixTeam.IsNullOrDestroyed(position))
			{
				fruit.Attach(null);
			}
			else
			{
				fruit.Attach(new StaticAttachingAnchor(position));
			}
			// Subscribing lets a fruit picked or knocked off remove itself from _fruits, so Save
			// and DetachFruit skip it.
			fruit.DetachedEvent += Fruit_Detached;
			_fruits.Add(fruit);
		}
		private void DetachFruit()
		{
			for (int i = 0; i < _fruits.Count; i++)
			{
				InteractiveObject_FOOD interactiveObject_FOOD = _fruits[i];
				// The handler is removed before the detach so Fruit_Detached doesn't edit _fruits
				// while this loop reads it; the list is cleared after the loop.
				interactiveObject_FOOD.DetachedEvent -= Fruit_Detached;
				interactiveObject_FOOD.DetachFromImpact();
				// VelocityChange gives every fruit the same 4-unit speed along the fall direction
				// regardless of mass.
				interactiveObject_FOOD.rigidbody.AddForce(_fallDir * 4f, ForceMode.VelocityChange);
			}
			_fruits.Clear();
		}
		private void Fruit_Detached(IAttachable sender)
		{
			InteractiveObject_FOOD interactiveObject_FOOD = sender as InteractiveObject_FOOD;
			interactiveObject_FOOD.DetachedEvent -= Fruit_Detached;
			_fruits.Remove(interactiveObject_FOOD);
		}
		private void ReplicatedConnectTreeSegments(List<InteractiveObject_PALM_LOG> segments)
		{
			// The message is posted before the local link, and carries the ids in the list's
			// bottom-to-top order.
			if (Game.Mode.IsMultiplayer())
			{
				new ReplicateConnectTreeSegments(segments).Post();
			}
			InteractiveObject_PALM.ConnectTreeSegments(segments);
		}
		public override JObject Save()
		{
			JObject jObject = base.Save();
			// The Fruits field is written only when fruit remains; Load treats its absence as no
			// fruit.
			if (_fruits.Count > 0)
			{
				JObject o = new JObject();
				for (int i = 0; i < _fruits.Count; i++)
				{
					o.Add(_fruits[i].ReferenceId.ToString());
				}
				jObject.AddField("Fruits", o);
			}
			return jObject;
		}
		public override void Load(JObject data)
		{
			base.Load(data);
			JObject fruitsData = data.GetField("Fruits");
			if (fruitsData != null)
			{
				// Lookup is deferred until loading has created the fruit objects. Ids that can't
				// be found are skipped, and each found fruit is anchored at its own saved pose.
				LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
				{
					for (int i = 0; i < fruitsData.Children.Count; i++)
					{
						InteractiveObject_FOOD interactiveObject_FOOD = MultiplayerMng.FindObject<InteractiveObject_FOOD>(fruitsData.Children[i].GetValue<string>().ToMiniGuid());
						if (interactiveObject_FOOD != null)
						{
							AttachFruit(interactiveObject_FOOD, interactiveObject_FOOD.transform);
						}
					}
				});
			}
		}
		/// <summary>
		/// Carries segment ids from master to peers so each peer can rebuild the same joint chain.
		/// </summary>
		private class ReplicateConnectTreeSegments : MultiplayerMessage
		{
			[Replicate]
			public MiniGuid[] SegmentsReferenceIds;
			public ReplicateConnectTreeSegments()
			{
			}
			public ReplicateConnectTreeSegments(List<InteractiveObject_PALM_LOG> segments)
			{
				SegmentsReferenceIds = new MiniGuid[segments.Count];
				for (int i = 0; i < segments.Count; i++)
				{
					SegmentsReferenceIds[i] = segments[i].ReferenceId;
				}
			}
			public override void OnPeer()
			{
				Timing.RunCoroutine(ConnectSegments());
			}
			private IEnumerator<float> ConnectSegments()
			{
				// Pre-filled with nulls so found segments can be stored at their original index,
				// keeping the chain order.
				List<InteractiveObject_PALM_LOG> segments = new List<InteractiveObject_PALM_LOG>(new InteractiveObject_PALM_LOG[SegmentsReferenceIds.Length]);
				int foundCount = 0;
				// Unscaled time keeps the deadline independent of the game's time scale.
				float deadline = Time.unscaledTime + Peer.DEFAULT_TIMEOUT;
				bool allFound = false;
				// Polls once per frame, since the segment objects may reach this peer after the
				// message.
				while (!allFound && Time.unscaledTime <= deadline)
				{
					for (int i = 0; i < SegmentsReferenceIds.Length; i++)
					{
						MiniGuid segmentId = SegmentsReferenceIds[i];
						if (segmentId.IsDefault())
						{
							continue;
						}
						InteractiveObject_PALM_LOG segment = MultiplayerMng.FindObject<InteractiveObject_PALM_LOG>(segmentId);
						if (!PrinelixTeam.IsNullOrDestroyed(segment))
						{
							segments[i] = segment;
							foundCount++;
							// Found ids are cleared so later passes skip them and count stays
							// right; each segment is stored at the master's index.
							SegmentsReferenceIds[i] = default(MiniGuid);
						}
					}
					allFound = SegmentsReferenceIds.Length == foundCount;
					if (!allFound)
					{
						yield return 0f;
					}
				}
				if (allFound)
				{
					InteractiveObject_PALM.ConnectTreeSegments(segments);
				}
				else
				{
					// If some segment never appears before the deadline, the local peer
					// disconnects with a palm-segment timeout reason.
					PlayerRegistry.LocalPeer.ReplicatedDisconnect(DisconnectDetail.Timeout_PalmSegments, null, false);
				}
			}
		}
	}
}
