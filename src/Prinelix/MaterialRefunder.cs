/*
 * Spawns an optional gib and, on non-client peers, drops refunded material prefabs around the
 * object. RefundMaterials counts duplicate ids in the serialized list. For each id it then
 * instantiates a number of copies scaled by the player's craftsmanship multiplier and, for a
 * campfire, by its attribute value clamped to 0.2 to 1.
 */
using Prinelix.Crafting;
using Prinelix.Events;
using Renmelia;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
   /// <summary>
   /// Component for refunding materials of a purchased object.
   /// </summary>
   [DisallowMultipleComponent]
   public class MaterialRefunder : MonoBehaviour
   {
      [SerializeField]
      private string nameToLookup;

      [SerializeField]
      private GameObject _gib;
      [SerializeField]
      private List<uint> _materials;

      public void RefundMaterials(int playerID)
      {
         // This runs before the client check, and SpawnGib decides for itself whether a client may
         // spawn the gib.
         SpawnGib();

         // Stop logic if client, let others process spawning of objects
         if (Game.Mode.IsClient())
         {
            return;
         }

         var player = PlayerRegistry.AllPlayers[playerID];
         EventManager.RaiseEvent(new ExperienceEvent(playerID, PlayerSkills.Skills.PHYSICAL, PlayerSkills.ExpSource.DECONSTRUCTION_HIT));

         // Round Materials IAW skill
         if (_materials.Count == 0)
         {
            return;
         }

         // Turns the list into a count per id; for example, [5, 5, 9] gives {5: 2, 9: 1}.
         Dictionary<uint, int> materialsRefunded = new Dictionary<uint, int>();
         foreach (var material in _materials)
         {
            if (!materialsRefunded.ContainsKey(material))
            {
               materialsRefunded.Add(material, 0);
            }

            materialsRefunded[material]++;
         }

         var baseObject = GetComponent<BaseObject>();

         // Instantiate Multiples of Materials
         foreach (var key in materialsRefunded.Keys)
         {
            float multiplier = player.PlayerSkills.CraftsmanshipMultiplier * materialsRefunded[key];
            var campfire = baseObject as Construction_CAMPFIRE;
            if (campfire)
            {
               multiplier *= Mathf.Clamp(((IHaveAttribute)campfire).GetValue(), 0.2f, 1.0f);
            }

            // At least one item drops per id; for example, multiplier 0.8 times count 2 gives 1.6,
            // which rounds up to 2, and a result of 0.2 still gives 1.
            var count = Mathf.Max(1, Mathf.CeilToInt(multiplier));
            float yOffset = 1f;
            for (int i = 0; i < count; i++)
            {
					var instantiated = Renmelia.MultiplayerMng.Instantiate<SaveablePrefab>(key, Renmelia.MiniGuid.New(), null);
					// Each copy is placed one unit above the object plus a random offset inside a
					// unit sphere, so copies spread out.
					instantiated.transform.position = base.transform.position + Vector3.up * yOffset + Random.insideUnitSphere;
            }
         }
      }

      private void SpawnGib()
      {
         if (_gib == null)
         {
            return;
         }

         // Networked gibs are spawned only by non-clients, with an id derived from position and
         // prefab id; other gibs are instantiated locally on every peer.
         if (_gib.TryGetComponent<ISaveablePrefab>(out var saveablePrefab))
         {
            if (saveablePrefab.IsMultiplayerEntity && Prinelix.Game.Mode.IsClient())
            {
               return;
            }

            Renmelia.MultiplayerMng.Instantiate<SaveablePrefab>(saveablePrefab.PrefabId, transform.position, transform.rotation, Renmelia.MiniGuid.NewFrom(transform.position, saveablePrefab.PrefabId), null);
         }
         else
         {
            Instantiate(_gib, transform.position, transform.rotation);
         }
      }
   }
}
