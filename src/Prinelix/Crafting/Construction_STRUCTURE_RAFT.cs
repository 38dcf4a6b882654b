/*
 * The rigidbody root of a raft: it owns the structure's buoyancy, drag state and kinematic setup,
 * and raft pieces forward their drag and physics members to it. Damage aimed at the structure is
 * redirected to the raft piece that the player's last raycast hit, and the structure destroys
 * itself when no buoyancy pieces remain. Saving adds the rigidbody state. Loading restores that
 * state in the physical phase and rebuilds the buoyancy list from children in the deferred phase.
 */
using Prinelix.Networking;
using Prinelix.Ocean;
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix.Utilities;
using System;
using System.Linq;
using Renmelia;

namespace Prinelix.Crafting
{
    [RequireComponent(typeof(Rigidbody))]

    public class Construction_STRUCTURE_RAFT : Construction_STRUCTURE, IDraggable, ISelectable, IMultiplayerState<Photon.Bolt.IConstruction_STRUCTURE_RAFTState>

    {
        [SerializeField]
        private StructureBuoyancy _structureBuoyancy;
        [SerializeField]
        private bool _nonKinematic;
        [SerializeField]
        private CollisionDetectionMode _collisionDetectionMode;

        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private Selecting _selecting;


        private int _anchorsDeployed;

        /// <summary>
        /// Starts true; the AnchorsDeployed setter overwrites it.
        /// </summary>
        public bool CanDrag { get; set; } = true;

        public StructureBuoyancy StructureBuoyancy
        {
            get { return _structureBuoyancy; }
        }

        public bool IsPlatform
        {
            get; set;
        }


        public bool IsDragging
        {
            get; set;
        }

        public float CurrentDrag
        {
            get; set;
        }

        public float CurrentAngularDrag
        {
            get; set;
        }

        public bool IsKinematic
        {
            // The serialized flag is inverted, so leaving it unticked means kinematic.
            get { return !_nonKinematic; }
        }

        CollisionDetectionMode IPhysical.CollisionDetectionMode
        {
            get { return _collisionDetectionMode; }
            set { _collisionDetectionMode = value; }
        }

        public Selecting Selecting
        {
            get { return _selecting; }
        }

        public int AnchorsDeployed
        {
            get { return _anchorsDeployed; }
            set
            {
                _anchorsDeployed = value;
                // Dragging is allowed only with no anchors down; for example 2 anchors gives
                // false, and dropping back to 0 gives true.
                CanDrag = _anchorsDeployed <= 0;
            }
        }


        public Photon.Bolt.IConstruction_STRUCTURE_RAFTState MultiplayerState
        {
            get
            {
                return this.GetMultiplayerState<Photon.Bolt.IConstruction_STRUCTURE_RAFTState>();
            }
        }


        public event Action<IDraggable> BeginDragged;
        public virtual void BeginDrag()
        {
            BeginDragged?.Invoke(this);
        }



        public event Action<IDraggable> EndDragged;
        public virtual void EndDrag()
        {
            EndDragged?.Invoke(this);
        }
        protected override void Awake()
        {
            base.Awake();

            // The rigidbody's configured drag values become the starting current values.
            CurrentDrag = rigidbody.drag;
            CurrentAngularDrag = rigidbody.angularDrag;

            // Before Attached runs, the master is treated as the owner; Attached repeats the setup
            // with the real IsOwner value.
            this.InitializeKinematic(IsKinematic, Game.Mode.IsMaster());
        }

        public override void Attached()
        {
            base.Attached();

            this.InitializeKinematic(IsKinematic, IsOwner);
        }


        public override void Damage(float damage, IBase damager)
        {

            var pickupable = damager as IPickupable;
            if (BravaNia.IsNullOrDestroyed(pickupable))
            {
                return;
            }

            var player = pickupable.OwnerId.GetPlayerFromId();

            if (BravaNia.IsNullOrDestroyed(player))
            {
                return;
            }

            // The last raycast hit picks which raft piece takes the damage; a hit without a
            // Construction_RAFT does nothing.
            var hit = player.GameInput.Raycaster.LastHitInfo;

            var raftConstruction = hit.collider.GetComponent<Construction_RAFT>();

            if (raftConstruction != null)
            {
                raftConstruction.Damage(damage, damager);

                // This is checked after forwarding because the piece may have removed its buoyancy
                // while being destroyed.
                if (_structureBuoyancy.RaftBuoyancys.Count == 0)
                {
                    Destroy();
                }
            }
        }

        public override void Recenter()
        {
            // The center is averaged over buoyancy pieces only, not over every construction; for
            // example floats at x 0 and x 6 put the root at x 3.
            var avg = Vector3.zero;
            for (var i = 0; i < StructureBuoyancy.RaftBuoyancys.Count; i++)
            {
                avg += StructureBuoyancy.RaftBuoyancys[i].transform.position;
            }
            for (var i = 0; i < Constructions.Count; i++)
            {
                Constructions[i].transform.parent = null;
            }
            // With no buoyancy pieces the root stays where it is, but the pieces are still
            // reparented.
            if (StructureBuoyancy.RaftBuoyancys.Count != 0)
            {
                avg /= StructureBuoyancy.RaftBuoyancys.Count;
                transform.position = avg;
            }

            for (var i = 0; i < Constructions.Count; i++)
            {
                var construction = Constructions[i];

                construction.transform.parent = transform;
                construction.transform.localScale = Vector3.one;
            }
        }

        public void EnablePhysics()
        {

        }

        public void DisablePhysics()
        {

        }

        public override JObject Save()
        {
            var o = base.Save();

            var rigidbodyData = JSerializer.Serialize(rigidbody);
            o.AddField("Rigidbody", rigidbodyData);

            return o;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            // Rigidbody state is queued for the physical loading phase instead of being applied
            // here.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(() =>
            {
                this.LoadRigidbody(data);
            });

            LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
            {
                // The buoyancy list is rebuilt from child components rather than saved. This entry
                // is appended, while the base class inserts its reparenting at the front of the
                // same list, so if the list runs in order the pieces are already children here.
                StructureBuoyancy.RaftBuoyancys = GetComponentsInChildren<RaftBuoyancy>().ToList();
                StructureBuoyancy.Resize();
            });
        }
    }
}
