/*
 * A raft floor piece that forwards its drag and physical members to the raft structure it belongs
 * to, so dragging any piece acts on the whole structure. When its own connector is a RAFT
 * connector, building or destroying the piece adds or removes its buoyancy from the structure and
 * then recomputes the structure's center and buoyancy size. Damage is accepted only from a
 * pickupable owned by a resolvable player. It is refused with a notification while certain
 * connectors report not valid.
 */
using System;
using Prinelix.Networking;
using Prinelix.Ocean;
using UnityEngine;
using Prinelix.Utilities;
using Renmelia;


namespace Prinelix.Crafting
{


    public class Construction_RAFT : Construction_FOUNDATION, IDraggable
    {
        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private RaftBuoyancy _raftBuoyancy;



        private Construction_STRUCTURE_RAFT _raftStructure;
        private Construction_STRUCTURE_RAFT RaftStructure
        {
            get
            {
                // The cast result is cached on the first success; if Structure is not a raft
                // structure the cast yields null and is retried on each access.
                return _raftStructure ?? (_raftStructure = Structure as Construction_STRUCTURE_RAFT);
            }
        }

        public bool CanDrag
        {
            get { return RaftStructure.CanDrag; }
            set { RaftStructure.CanDrag = value; }
        }

        public bool IsDragging
        {
            get { return RaftStructure.IsDragging; }
            set { RaftStructure.IsDragging = value; }
        }

        public float CurrentDrag
        {
            get { return RaftStructure.CurrentDrag; }
            set { RaftStructure.CurrentDrag = value; }
        }

        public float CurrentAngularDrag
        {
            get { return RaftStructure.CurrentAngularDrag; }
            set { RaftStructure.CurrentAngularDrag = value; }
        }

        Rigidbody IPhysical.rigidbody
        {
            get { return RaftStructure.rigidbody; }
        }

        public bool IsKinematic
        {
            get { return RaftStructure.IsKinematic; }
        }

        CollisionDetectionMode IPhysical.CollisionDetectionMode
        {
            get { return ((IPhysical)RaftStructure).CollisionDetectionMode; }
            set { ((IPhysical)RaftStructure).CollisionDetectionMode = value; }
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

        public void EnablePhysics()
        {

        }

        public void DisablePhysics()
        {

        }

        protected override Placement CheckPlacement(Placement placement)
        {
            // Placement is returned untouched, skipping whatever adjustment the base class would
            // apply.
            return placement;
        }


        public override void CheckStructure()
        {
            base.CheckStructure();

            //Do not call for RAFT_FLOOR connectors
            if (MyConnector.Type==ConnectorType.RAFT)
            {
                // The buoyancy is added before Recenter because the raft structure averages its
                // center over its buoyancy pieces, and Resize runs last so it works on the updated
                // list and position.
                RaftStructure.StructureBuoyancy.RaftBuoyancys.Add(_raftBuoyancy);
                RaftStructure.Recenter();
                RaftStructure.StructureBuoyancy.Resize();
            }
        }

        public override void Damage(float damage, IBase damager)
        {

            var pickupable = damager as IPickupable;
            if (BravaNia.IsNullOrDestroyed(pickupable))
            {
                return;
            }

            // The damager's owner id is resolved to a player so a refusal notice can be sent to
            // them.
            var player = pickupable.OwnerId.GetPlayerFromId();

            if (BravaNia.IsNullOrDestroyed(player))
            {
                return;
            }

            //Do not allow deconstruction of floor connectors.
            for (var i = 0; i < MyConnectors.Length; i++)
            {
                var connector = MyConnectors[i];
                // Floor, mast and motor connectors that report not valid can block deconstruction;
                // any other connector type is ignored here.
                if ((connector.Type == ConnectorType.RAFT_FLOOR || connector.Type == ConnectorType.VEHICLE_MAST || connector.Type == ConnectorType.VEHICLE_MOTOR) &&
                    !connector.IsValid)
                {
                    var found = false;
                    // A motor connector blocks only if one of its attached constructions uses the
                    // VEHICLE_MOTOR ghost collider type; with none, found stays true and the loop
                    // moves on. Floor and mast connectors keep found false and always block.
                    if (connector.Type == ConnectorType.VEHICLE_MOTOR) //Capable of being attached to a motor with motor ghost collider
                    {
                        found = true;
                        for (int c = 0; c < connector.Constructions.Count; ++c)
                        {
                            if (connector.Constructions[c].ColliderType == GhostCollider.ColliderType.VEHICLE_MOTOR)
                            {
                                found = false;
                            }
                        }
                    }

                    if (!found)
                    {
                        // The player is told for 4 seconds at low priority, and no damage is
                        // applied.
                        Prinelix.UI.LocalizedNotification.Post(player, Prinelix.UI.NotificationPriority.Low, 4f, "CONSTRUCTING_NTF_CANT_DESTROY_SUPPORTS_BUILDINGS_DESC");
                        return;
                    }
                }
            }

            // Reached only when no connector blocked.
            base.Damage(damage, damager);
        }

        public override void Destroy()
        {
            base.Destroy();

            //Do not call for RAFT_FLOOR connectors
            if (MyConnector.Type==ConnectorType.RAFT)
            {
                // Mirrors CheckStructure: the buoyancy is removed after the base destruction, then
                // the center and size are recomputed from the remaining pieces.
                RaftStructure.StructureBuoyancy.RaftBuoyancys.Remove(_raftBuoyancy);
                RaftStructure.Recenter();
                RaftStructure.StructureBuoyancy.Resize();
            }
        }
    }
}
