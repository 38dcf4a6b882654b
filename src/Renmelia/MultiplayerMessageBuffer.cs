/*
 * Sends multiplayer messages through Bolt and gives each concrete message class a numeric id.
 * I_MultiplayerMessage uses reflection to find the first field marked I_Replicate, and Post sends
 * through the BoltEntity above that field's component. SetTransportEntity fills that field from a
 * given entity. MultiplayerMessageManager.Register must run before Id or New, since both read the
 * dictionaries it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Utilities;
using I2.Loc;
using Photon.Bolt;
using UnityEngine;


namespace Renmelia
{
    public abstract class I_MultiplayerMessage : MultiplayerMessage
    {
        System.Reflection.FieldInfo _i_field;

        public I_MultiplayerMessage()
        {
            _i_field = MultiplayerMessage.GetFields<I_Replicate>(GetType()).FirstOrDefault();
        }

        protected BoltEntity GetTransportEntity()
        {
            if(null == _i_field) return null;

            object o = _i_field.GetValue(this);
            // The field may hold a destroyed Unity object or a value that is not a component;
            // either case yields no transport entity.
            if(o.IsNullOrDestroyed()) return null;
            if(!typeof(Component).IsAssignableFrom(o.GetType())) return null;

            return ((Component)o).transform.GetFirstComponentInParent<BoltEntity>();
        }

        public void SetTransportEntity(BoltEntity transportEntity)
        {
            if(transportEntity == null)
            {
                return; 
            }

            var fieldInfo = MultiplayerMessage.GetFields<I_Replicate>(GetType()).FirstOrDefault();
            if(fieldInfo == null)
            {
                return; 
            }

            // Searches the entity's hierarchy, inactive children included, for a component of the
            // field's declared type; if none is found the field becomes null.
            fieldInfo.SetValue(this, transportEntity.transform.GetComponentInChildren(fieldInfo.FieldType, true));
        }

        public override void Post()
        {
            if(MultiplayerMng.Instance.IsNullOrDestroyed()) return;
            
            // Each post takes a fresh outgoing id before sending.
            _id = MultiplayerMng.GetMessageOutId();

            BoltEntity transportEntity = GetTransportEntity();
            Log($"Send {ToString()}\nTransport entity: {transportEntity}", "yellow");

            I_MessageGlobalEvent.Post(transportEntity, new MultiplayerTokens.MessageEnvelope(this));
        }

        public override string ToString()
        {
            string result = base.ToString();
            foreach(var fieldInfo in MultiplayerMessage.GetFields<I_Replicate>(GetType()))
            {
                result += "\n֎ I:" + fieldInfo.Name + ":" + (fieldInfo.GetValue(this)?.ToString() ?? "null");
            }
            return result;
        }
    }

    public static class MultiplayerMessageManager
    {
        static Dictionary<Type, int> _messageIds = new Dictionary<Type, int>();
        static Dictionary<int, System.Reflection.ConstructorInfo> _messageConstructors = new Dictionary<int, System.Reflection.ConstructorInfo>();

        public static int Id(Type type)
        {
            return _messageIds[type];
        }

        /// <summary>
        /// Invokes the parameterless constructor recorded for the id; an unknown id throws from the
        /// dictionary lookup.
        /// </summary>
        public static IMultiplayerMessage New(int id)
        {
            var constructor = _messageConstructors[id];
            var message = constructor.Invoke(null);
            return (IMultiplayerMessage)message;
        }

        public static void Register()
        {
            // Once any type is registered, later calls do nothing, so ids never change after they
            // are assigned.
            if(0 != _messageIds.Count) return;

            int id = 0;
            // Sorting concrete message types by name gives each type the same id in every process
            // that loads the same types.
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes()).Where(x => typeof(IMultiplayerMessage).IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.ToStringSafe()))
            {
                Debug.Log($"<color=yellow>Register multiplayer message class ${type}</color>");
                _messageIds[type] = id;
                _messageConstructors[id] = type.GetConstructor(Type.EmptyTypes);
                id++;
            }

            // The check runs after registration, so registering exactly MAX_MESSAGES_TYPES classes
            // already throws.
            if (id >= MultiplayerTokens.MessageEnvelope.MAX_MESSAGES_TYPES)
                throw new Exception($"Too many replicating messages class. Only {MultiplayerTokens.MessageEnvelope.MAX_MESSAGES_TYPES} are supported");
        }
    }
}
