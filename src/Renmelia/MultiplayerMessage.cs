/*
 * Base type for network messages that travel as Bolt protocol tokens. Post stamps a message with
 * the next outgoing id and posts it inside an envelope event; Write serializes the id followed by
 * every public field marked Replicate, and the receiver's Read fills the same fields in the same
 * order. Subclasses implement OnPeer to act on the received values, as the fence's ReplicateDone
 * does. Field values go through a type switch that sends primitives, Unity math types and strings
 * directly and sends scene objects as references the reader resolves back to live objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Bolt;
using UdpKit;
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

namespace Renmelia
{
    public abstract class MultiplayerMessage : IMultiplayerMessage, IProtocolToken
    {
        /// <summary>
        /// Message id, written first in every packet; Post assigns it from the manager's outgoing
        /// counter.
        /// </summary>
        protected ushort _id;

        protected float _receivedTime;

        protected bool _fromSelf;

        protected float _ping = 0;

        public abstract void OnPeer();
        
        /// <summary>
        /// Subclasses can override this to return false, which makes Log do nothing.
        /// </summary>
        protected virtual bool IsLogEnabled()
        {
            return true;
        }

        public void Log(string value, string color = "yellow")
        {
            if (!IsLogEnabled()) return;
            MultiplayerMng.Log(value, "messages", color);
        }

        public ushort Id
        {
            get { return this._id; }
        }

        public float ReceivedTime
        {
            get { return this._receivedTime; }
            set { this._receivedTime = value; }
        }

        public float Ping
        {
            get => _ping;
            set => _ping = value;
        }


        #region reflection
        /// <summary>
        /// Walks the type and then each base type until BaseType is null, keeping public fields
        /// that carry T; Read and Write both call it on GetType(), so sender and receiver of the
        /// same class build the same field list.
        /// </summary>
        protected static IEnumerable<FieldInfo> GetFields<T>(Type type)
            where T : Attribute
        {
            if (type == null)
            {
                return Enumerable.Empty<FieldInfo>();
            }

            return type
                .GetFields()
                .Where(field => field.GetCustomAttributes(typeof(T), true).Length > 0)
                .Concat(GetFields<T>(type.BaseType));
        }

        /// <summary>
        /// Tests run in order and the first match wins, so a type meeting several conditions is
        /// sent by the earliest branch; every branch needs a Read branch that consumes exactly the
        /// same bytes, or all following fields are read from the wrong offset.
        /// </summary>
        protected void Write(Type type, object @object, UdpPacket packet)
        {
            if (type == typeof(bool))
            {
                packet.WriteBool((bool)@object);
                return;
            }

            if (type == typeof(byte))
            {
                packet.WriteByte((byte)@object);
                return;
            }

            if (type == typeof(short))
            {
                packet.WriteShort((short)@object);
                return;
            }

            if (type == typeof(int))
            {
                packet.WriteInt((int)@object);
                return;
            }

            if (type == typeof(uint))
            {
                packet.WriteUInt((uint)@object);
                return;
            }
            
            if (type == typeof(float))
            {
                packet.WriteFloat((float)@object);
                return;
            }

            if (type == typeof(MiniGuid))
            {
                packet.WriteMiniGuid((MiniGuid)@object);
                return;
            }

            if (type == typeof(System.Guid))
            {
                packet.WriteGuid((System.Guid)@object);
                return;
            }
            
            if (type == typeof(Vector3))
            {
                packet.WriteVector3((Vector3)@object);
                return;
            }

            if (type == typeof(Quaternion))
            {
                packet.WriteQuaternion((Quaternion)@object);
                return;
            }

            if (type == typeof(string))
            {
                packet.WriteString((string)@object);
                return;
            }

            // Any of these interfaces is sent through its ISaveablePrefab identity, so the object
            // must also implement ISaveablePrefab for the cast to succeed.
            if (   typeof(ISaveablePrefab).IsAssignableFrom(type)
                || typeof(IPickupable).IsAssignableFrom(type)
                || typeof(IInteractable).IsAssignableFrom(type) 
                || typeof(ISkinnable).IsAssignableFrom(type) 
                || typeof(IUseable).IsAssignableFrom(type) 
                || typeof(IChargeable).IsAssignableFrom(type))
            {
                packet.WriteSaveablePrefab((ISaveablePrefab)@object);
                return;
            }

            if (typeof(Piscus_Creature).IsAssignableFrom(type))
            {
                // Components that are not prefabs themselves are sent through the ISaveablePrefab
                // on their GameObject; the reader fetches the same component type back from that
                // object.
                var target = @object as Piscus_Creature;
                packet.WriteSaveablePrefab(target?.gameObject.GetComponent<ISaveablePrefab>());
                return;
            }

            if (typeof(LandAnimal).IsAssignableFrom(type))
            {
                var target = @object as LandAnimal;
                packet.WriteSaveablePrefab(target?.gameObject.GetComponent<ISaveablePrefab>());
                return;
            }

            if (typeof(FlockChild).IsAssignableFrom(type))
            {
                var target = @object as FlockChild;
                packet.WriteSaveablePrefab(target?.gameObject.GetComponent<ISaveablePrefab>());
                return;
            }

            if (typeof(VehicleMovementBase).IsAssignableFrom(type))
            {
                var target = @object as VehicleMovementBase;
                packet.WriteSaveablePrefab(target?.gameObject.GetComponent<ISaveablePrefab>());
                return;
            }

            if (typeof(BoltEntity).IsAssignableFrom(type))
            {
                var target = @object as BoltEntity;
                // A null entity is sent as network id 0.
                packet.WriteULong(target?.NetworkId.PackedValue ?? 0);
                return;
            }

            if (typeof(IPlayer).IsAssignableFrom(type))
            {
                var target = @object as IPlayer;
                // A null player is sent as 255.
                packet.WriteByte((byte)(target?.Id ?? 255));
                return;
            }

            if (typeof(IMultiplayerStorageReference).IsAssignableFrom(type))
            {
                var target = @object as IMultiplayerStorageReference;
                // A null reference is written as the default id.
                packet.WriteMiniGuid(target?.ReferenceId ?? default(MiniGuid));
                return;
            }

            if (typeof(Rigidbody).IsAssignableFrom(type))
            {
                var target = @object as Rigidbody;
                packet.WriteRigidbody(target);
                return;
            }
            if (typeof(Collider).IsAssignableFrom(type))
            {
                var target = @object as Collider;
                packet.WriteCollider(target);
                return;
            }
            if (typeof(global::ProjectileObject).IsAssignableFrom(type))
            {
                var target = @object as global::ProjectileObject;
                packet.WriteSaveablePrefab(target?.gameObject.GetComponent<ISaveablePrefab>());
                return;
            }

            // Unsupported types throw; the field-level Write catches this and logs it.
            throw new Exception("Type not supported");
        }

        protected object Read(Type type, UdpPacket packet)
        {
            if (type == typeof(bool))
            {
                return packet.ReadBool();
            }

            if (type == typeof(byte))
            {
                return packet.ReadByte();
            }

            if (type == typeof(short))
            {
                return packet.ReadShort();
            }

            if (type == typeof(int))
            {
                return packet.ReadInt();
            }

            if (type == typeof(uint))
            {
                return packet.ReadUInt();
            }
            
            if (type == typeof(float))
            {
                return packet.ReadFloat();
            }

            if (type == typeof(MiniGuid))
            {
                return packet.ReadMiniGuid();
            }

            if (type == typeof(System.Guid))
            {
                return packet.ReadGuid();
            }
            
            if (type == typeof(Vector3))
            {
                return packet.ReadVector3();
            }

            if (type == typeof(Quaternion))
            {
                return packet.ReadQuaternion();
            }

            if (type == typeof(string))
            {
                return packet.ReadString();
            }

            // All these interface types are read back as an ISaveablePrefab, which must also
            // implement the field's type for the later SetValue to succeed.
            if (typeof(ISaveablePrefab).IsAssignableFrom(type)
                || typeof(IPickupable).IsAssignableFrom(type) 
                || typeof(IBase).IsAssignableFrom(type) 
                || typeof(IInteractable).IsAssignableFrom(type) 
                || typeof(ISkinnable).IsAssignableFrom(type)
                || typeof(IUseable).IsAssignableFrom(type) 
                || typeof(IChargeable).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<ISaveablePrefab>();
            }

            if (typeof(Piscus_Creature).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<SaveablePrefab>()?.GetComponent<Piscus_Creature>();
            }

            if (typeof(LandAnimal).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<SaveablePrefab>()?.GetComponent<LandAnimal>();
            }

            if (typeof(FlockChild).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<SaveablePrefab>()?.GetComponent<FlockChild>();
            }

            if (typeof(VehicleMovementBase).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<SaveablePrefab>()?.GetComponent<VehicleMovementBase>();
            }

            if (typeof(BoltEntity).IsAssignableFrom(type))
            {
                // Rebuilds the NetworkId from its packed ulong and looks up the matching local
                // entity.
                return BoltNetwork.FindEntity(new NetworkId(packet.ReadULong()));
            }

            if (typeof(IPlayer).IsAssignableFrom(type))
            {
                return PlayerUtilities.GetPlayerFromId(packet.ReadByte());
            }

            if (typeof(IMultiplayerStorageReference).IsAssignableFrom(type))
            {
                // The id is resolved through StorageRegistry, so the receiver gets its own
                // registered instance of the storage.
                return StorageRegistry.Get(packet.ReadMiniGuid());
            }

            if (typeof(Rigidbody).IsAssignableFrom(type))
            {
                return packet.ReadRigidbody();
            }
            if (typeof(Collider).IsAssignableFrom(type))
            {
                return packet.ReadCollider();
            }
            if (typeof(global::ProjectileObject).IsAssignableFrom(type))
            {
                return packet.ReadSaveablePrefab<SaveablePrefab>()?.GetComponent<global::ProjectileObject>();
            }

            throw new Exception("Type not supported");
        }

        protected void Write(FieldInfo field, UdpPacket packet)
        {
            try
            {
                Type fieldType = field.FieldType;
                // Arrays are sent as a one-byte element count followed by each element through the
                // type switch; Read rebuilds an array of that count.
                if (field.FieldType.IsArray)
                {
                    Type elementType = fieldType.GetElementType();
                    Array fieldValue = (Array)field.GetValue(this);
                    packet.WriteByte((byte)fieldValue.Length);
                    foreach (var value in fieldValue)
                    {
                        Write(elementType, value, packet);
                    }
                }
                else
                {
                    Write(fieldType, field.GetValue(this), packet);
                }
            }
            catch (Exception e)
            {
                MultiplayerMng.LogError("Unable to replicate write field " + field.Name + ":" + field.FieldType.Name + " from " + this.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        protected void Read(FieldInfo field, UdpPacket packet)
        {
            try
            {
                Type fieldType = field.FieldType;
                if (fieldType.IsArray)
                {
                    Type elementType = fieldType.GetElementType();
                    int elementCount = packet.ReadByte();
                    // Array.CreateInstance builds an array of the exact element type, so the
                    // result can be assigned to the typed field.
                    Array lcArray = Array.CreateInstance(elementType, elementCount);
                    for (int index = 0; index < elementCount; ++index)
                    {
                        lcArray.SetValue(Read(elementType, packet), index);
                    }
                    field.SetValue(this, lcArray);
                }
                else
                {
                    field.SetValue(this, Read(field.FieldType, packet));
                }
            }
            catch (Exception e)
            {
                MultiplayerMng.LogError("Unable to replicate read field " + field.Name + ":" + field.FieldType.Name + " from " + this.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        public virtual void Read(UdpPacket packet)
        {
            // The id comes first, matching Write, before the Replicate fields in GetFields order.
            this._id = packet.ReadUShort();

            foreach (FieldInfo field in GetFields<Replicate>(GetType()))
            {
                this.Read(field, packet);
            }
        }

        public virtual void Write(UdpPacket packet)
        {
            packet.WriteUShort(this._id);

            foreach (FieldInfo field in GetFields<Replicate>(GetType()))
            {
                this.Write(field, packet);
            }
        }

        #endregion
        
        public virtual void Post()
        {
            // Without a live manager the message is dropped before it gets an id.
            if (PrinelixTeam.IsNullOrDestroyed(MultiplayerMng.Instance)) return;
            _id = MultiplayerMng.GetMessageOutId();
            Log("Send " + this.ToString());
            MessageGlobalEvent.Post(new MultiplayerTokens.MessageEnvelope(this));
        }

        protected string ToString(FieldInfo field)
        {
            var value = field.GetValue(this);
           
            if (value == null) return "null";

            if (field.FieldType.IsArray)
            {
                var values = (Array)value;
                // Formats arrays as the count, then each element followed by a comma; an int array
                // of 1 and 2 gives "2 [1,2,]".
                string str = string.Format("{0} [", values.Length);
                foreach (var o in values)
                {
                    str = str + (o?.ToString() ?? "null") + ",";
                }

                str += "]";
                return str;
            }
            return value.ToString();
        }

        
        public override string ToString()
        {
            // Post logs "Send " plus this text, so subclasses can override it to show their
            // content in the log.
            return "";
        }
    }
}
