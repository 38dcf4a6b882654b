/*
 * Collects the pieces of a gyrocopter build. Progress is the piece count over the required count.
 * Once every piece's connectors all report not valid, the master spawns the finished gyrocopter
 * prefab here, each peer raises the achievement event, and the structure object is destroyed.
 */
using Prinelix.AccountServices;
using Prinelix.Events;
using Prinelix.Networking.Gyrocopter;
using Prinelix.Utilities;
using System.Linq;
using UnityEngine;
using Renmelia;

namespace Prinelix.Crafting
{

    public class Construction_STRUCTURE_GYRO : Construction_STRUCTURE, ISelectable, IHaveAttribute

    {

        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private Selecting _selecting;

        [SerializeField]
        private GameObject _gyrocopterPrefab;
        [SerializeField]
        private int _piecesRequired;
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        public Selecting Selecting
        {
            get { return _selecting; }
        }

        public IconType Type
        {
            get { return _type; }
        }

        float IHaveAttribute.GetValue()
        {
            // Float division, for example 3 pieces with 4 required gives 0.75.
            return (float)Constructions.Count / _piecesRequired;
        }

        public override void AddConstruction(Constructing constructing)
        {
            base.AddConstruction(constructing);

            if (Constructions.All(construction => construction.MyConnectors.All(connector => !connector.IsValid)))
            {
                // Only the master instantiates, with a new id, so the gyrocopter is spawned once
                // across peers.
                if (Game.Mode.IsMaster())
                {
                    MultiplayerMng.Instantiate<SaveablePrefab>(_gyrocopterPrefab.GetComponent<ISaveablePrefab>().PrefabId, transform.position, transform.rotation, MiniGuid.New(), null);
                }

                EventManager.RaiseEvent(new AchievementUnlockEvent(EAchievement.DA_VINCI));
                BravaNia.Destroy(gameObject);
            }
        }

        public override void Recenter()
        {
            // Skipped while a level is loading.
            if (LevelLoader.IsLoading()) return;

            var avg = Vector3.zero;
            for (var i = 0; i < Constructions.Count; i++)
            {
                avg += Constructions[i].transform.position;
                // Pieces are unparented before the root moves so they keep their world positions,
                // then reparented under the new center with scale reset to one.
                Constructions[i].transform.parent = null;
            }
            // Example: pieces at x 0 and x 4 put the root at x 2.
            avg /= Constructions.Count;
            transform.position = avg;

            for (var i = 0; i < Constructions.Count; i++)
            {
                var construction = Constructions[i];

                construction.transform.parent = transform;
                construction.transform.localScale = Vector3.one;
            }
        }
    }
}
