/*
 * Makes a harvestable object whose incoming damage is scaled by the harvesting skill of the tool's
 * previous owner. On destruction it awards harvesting experience for its full original health and
 * spawns its resource prefabs. Only the master spawns resources, pairing each one with the spawn
 * transform at the same index. Destroyed is raised on every peer before the base removal.
 */
using System;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using Prinelix.Logging;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Prinelix
{
	public class InteractiveObject_HARVESTRESOURCE : InteractiveObject
	{
		#region Variables

		[SerializeField]
		private GameObject[] _resources;

		[SerializeField]
		private Transform[] _resourceSpawns;

		[HideInInspector]
		public BaseActionUnityEvent Destroyed;

		#endregion //Variables

		#region InteractiveObject

		public override void Damage(float damage, IBase damager)
		{
			InteractiveObject io = damager as InteractiveObject;
			if (!io.IsNullOrDestroyed())
			{
				var player = PlayerRegistry.AllPlayers[io.PreviousOwnerId];
				if (!player.IsNullOrDestroyed())
				{
					damage *= player.PlayerSkills.HarvestingMultiplier;
				}
			}
			
			base.Damage(damage, damager);
		}

		public override void Destroy()
		{
			BaseUtilities.DoPlayerDamageExperience_Harvesting(OriginalHealthPoints, LastPlayerIdToDamageThis);

			if (Game.Mode.IsMaster())
			{
				// _resourceSpawns needs at least as many entries as _resources, because index i
				// reads both.
				for (int i = 0; i < _resources.Length; i++)
				{
					MultiplayerMng.Instantiate<SaveablePrefab>(_resources[i].GetComponent<ISaveablePrefab>().PrefabId,
					_resourceSpawns[i].position,
					_resourceSpawns[i].rotation,
					MiniGuid.New());
				}
			}

			BaseActionUtilities.Populate(ActionEventData, this);
			Destroyed?.Invoke(this, ActionEventData);
			base.Destroy();
		}

		#endregion //InteractiveObject
	}
}
