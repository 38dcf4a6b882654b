/*
 * Base for plain scene objects that take part in saving through ISaveablePrefab without a network
 * entity. They report no valid prefab, no entity, not multiplayer and always owner, and Active
 * maps onto the GameObject's active flag. Subclasses override Load and Save, which do nothing here
 * and return null.
 */
using System;
using UnityEngine;
using Photon.Bolt;
using Prinelix.Serialization.Json;

namespace Renmelia
{
    // Monobehavior for ISaveableReference
    public abstract class ReplicableMonoBehaviour : MonoBehaviour, ISaveablePrefab
    {
        public virtual MiniGuid ReferenceId { get; set; }
        public uint PrefabId { get => 0; set => throw new NotImplementedException(); }
        public bool IsValidPrefab => false;

        public bool IsMultiplayerEntity => false;
        public bool IsOwner => true;

        public BoltEntity Entity => null;

        public bool Active { get => this.gameObject.activeSelf; set => this.gameObject.SetActive(value); }
        /// <summary>
        /// The collider and rigidbody members, like setting PrefabId, throw NotImplementedException
        /// on any use.
        /// </summary>
        public Collider[] AllColliders { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Rigidbody[] AllRigidbodies { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public int GetColliderId(Collider collider)
        {
            throw new NotImplementedException();
        }

        public int GetRigidbodyId(Rigidbody rigidbody)
        {
            throw new NotImplementedException();
        }

        public virtual void Load(JObject data)
        {
        }

        public virtual JObject Save()
        {
            return null;
        }
    }
}
