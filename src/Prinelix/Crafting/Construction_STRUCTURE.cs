/*
 * Root object that groups crafted pieces into one structure: it keeps the list of Constructing
 * pieces, passes serialisation id changes on to each one, and saves them as reference ids. On load
 * it defers resolving those ids, then reparents each resolved piece under this transform and
 * re-adds it. Removing the last piece destroys the structure through the multiplayer manager.
 */
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix.Crafting
{
    public class Construction_STRUCTURE : BaseObject
    {

        [SerializeField]
        [PREFAB_PROCESSOR_GetComponent]
        private Rigidbody _rigidbody;

        [SerializeField]
        [Tooltip("Disable ghost collision when snapping to a connector")]
        private bool _disableGhostCollisionOnSnap=false;

        private List<Constructing> _constructions = new List<Constructing>();

        /// <summary>
        /// This returns the live list itself, not a copy.
        /// </summary>
        public IList<Constructing> Constructions { get { return _constructions; } }


        public Rigidbody rigidbody
        {
            get { return _rigidbody; }
        }

        public bool DisableGhostCollisionOnSnap
        {
            get { return _disableGhostCollisionOnSnap; }
        }

        public override bool CanReorder
        {
            get { return false; }
        }

        public virtual void AddConstruction(Constructing constructing)
        {
            _constructions.Add(constructing);
        }

        public void RemoveConstruction(Constructing constructing)
        {
            _constructions.Remove(constructing);
            // An empty structure removes itself with the SAFE delay; removing a piece that is not
            // in the list still runs this check.
            if (_constructions.Count == 0)
            {
                Renmelia.MultiplayerMng.Destroy(this, Renmelia.DestroyDelay.SAFE);
                return;
            }
        }

        public TConstruction GetConstruction<TConstruction>() where TConstruction : Constructing
        {
            // Matches the exact runtime type, so a subclass of TConstruction is not found; returns
            // the first match in insertion order, or null.
            return _constructions.FirstOrDefault(construction => construction.GetType() == typeof(TConstruction)) as TConstruction;
        }

        public virtual void Recenter()
        {
        }

        public override void OnTransformSerialisationIdChanged()
        {
            base.OnTransformSerialisationIdChanged();

            if (BravaNia.IsNullOrDestroyed(_constructions))
            {
                return;
            }

            // Each piece receives the same notification, in list order.
            foreach (Constructing construction in _constructions)
            {
                construction.OnTransformSerialisationIdChanged();
            }
        }

        public override JObject Save()
        {
            var o = base.Save();

            var constructionsRef = new JObject();
            for (var i = 0; i < _constructions.Count; i++)
            {
                var construction = _constructions[i];
                // Only each piece's ReferenceId string is stored, in list order.
                constructionsRef.Add(construction.ReferenceId.ToString());
            }
            o.AddField("Constructions", constructionsRef);

            return o;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            // Scale is reset to one so that the pieces reparented below are not distorted by a
            // saved or inherited scale.
            transform.localScale = Vector3.one;


            var constructionsData = data.GetField("Constructions");
            if (constructionsData != null && !constructionsData.IsNull())
            {
                // Inserted at the front of the deferred list, and the ids are resolved only when
                // it runs, since the pieces may not exist yet while this object loads.
                LevelLoader.CurrentLoader.DeferredLoading.Insert(0, () => {
                    for (var i = 0; i < constructionsData.Children.Count; i++)
                    {
                        // Ids that resolve to nothing are skipped.
                        var construction = MultiplayerMng.FindObject<Constructing>(constructionsData.Children[i].GetValue<string>().ToMiniGuid(), false);
                        if (construction != null)
                        {
                            construction.Structure = this;
                            construction.TransformParent = transform;
                            // The piece is parented before its saved local Pos and Rot are
                            // applied, so they are read relative to this structure;
                            // AddConstruction runs last so subclass overrides see a placed piece.
                            construction.transform.parent = transform;
                            construction.transform.localPosition = construction.Pos;
                            construction.transform.localRotation = construction.Rot;
                            construction.transform.localScale = Vector3.one;
                            AddConstruction(construction);
                        }
                    }
                });
            }
        }
    }
}
