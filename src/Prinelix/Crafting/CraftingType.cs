/*
 * Identifies a craftable kind by an attribute type and an interactive type. Both enums are stored
 * as names for Unity serialization and parsed back afterwards, so changing the enums' numbering
 * does not change what stored names resolve to. Unknown names become INVALID with an error log.
 * Equality treats INVALID on one side as a wildcard for that half, ToString builds a localized
 * name from the enums' description attributes, and Save and Load write and read the pair as a JSON
 * object.
 */
using Prinelix.AccountServices;
using Prinelix.Language;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Prinelix.Utilities.Reflection;
using System;
using UnityEngine;

namespace Prinelix.Crafting
{
    [Serializable]
    public class CraftingType : IEquatable<CraftingType>, ISaveable, ISerializationCallbackReceiver
    {
        [NonSerialized]
        private AttributeType _attributeType;
        [NonSerialized]
        private InteractiveType _interactiveType;
        [SerializeField]
        [HideInInspector]
        private string _mTypeId;
        [SerializeField]
        [HideInInspector]
        private string _iTypeId;

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            // The strings are refreshed from the enums just before Unity writes them.
            _mTypeId = _attributeType.ToString();
            _iTypeId = _interactiveType.ToString();
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            try
            {
                // Parsing ignores case; a null or unknown name raises an ArgumentException, which
                // is logged and turns the value into INVALID.
                _attributeType = (AttributeType)Enum.Parse(typeof(AttributeType), _mTypeId, true);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("CraftingType:: Invalid or missing attribute type.\n" + e.Message);
                _attributeType = AttributeType.INVALID;
            }

            try
            {
                _interactiveType = (InteractiveType)Enum.Parse(typeof(InteractiveType), _iTypeId, true);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("CraftingType:: Invalid or missing interactive type.\n" + e.Message);
                _interactiveType = InteractiveType.INVALID;
            }
        }

        private Color GetAttributeColor()
        {
            // INVALID values are flagged in red; otherwise the current GUI color is kept.
            return _attributeType != AttributeType.INVALID ? GUI.color : Color.red;
        }

        private Color GetInteractiveColor()
        {
            return _interactiveType != InteractiveType.INVALID ? GUI.color : Color.red;
        }

        private Color GetAttributeBackingColor()
        {
            // The backing check shows red when the stored string differs from the enum's name, for
            // example a name stored in another case that still parsed.
            return _mTypeId == _attributeType.ToString() ? GUI.color : Color.red;
        }

        private Color GetInteractiveBackingColor()
        {
            return _iTypeId == _interactiveType.ToString() ? GUI.color : Color.red;
        }

        public AttributeType AttributeType
        {
            get { return _attributeType; }
            set
            {
                _attributeType = value;
                // Setting the enum also rewrites its string, so the two stay in step.
                _mTypeId = _attributeType.ToString();
            }
        }

        public InteractiveType InteractiveType
        {
            get { return _interactiveType; }
            set
            {
                _interactiveType = value;
                _iTypeId = _interactiveType.ToString();
            }
        }

        /// <summary>
        /// A single shared instance built from the None values.
        /// </summary>
        public static CraftingType Empty { get; } = new CraftingType(AttributeType.None, InteractiveType.None);

        public CraftingType(AttributeType attributeType, InteractiveType interactiveType)
        {
            AttributeType = attributeType;
            InteractiveType = interactiveType;
        }

        public override bool Equals(object obj)
        {
            var craftingType = obj as CraftingType;
            // Anything that is not a CraftingType, including null, is unequal.
            return craftingType != null && Equals(craftingType);
        }

        public bool Equals(CraftingType craftingType)
        {
            if ((object)craftingType == null)
            {
                return false;
            }

            return Equals(craftingType.AttributeType, craftingType.InteractiveType);
        }

        public bool Equals(AttributeType attributeType, InteractiveType interactiveType)
        {
            // If either side has an INVALID attribute with a valid interactive type, only the
            // interactive types are compared; for example (INVALID, ANIMALS_CRAB) equals (None,
            // ANIMALS_CRAB).
            if ((AttributeType == AttributeType.INVALID && InteractiveType != InteractiveType.INVALID) || (attributeType == AttributeType.INVALID && interactiveType != InteractiveType.INVALID))
            {
                return InteractiveType == interactiveType;
            }
            // Likewise, a valid attribute with an INVALID interactive type compares only the
            // attributes; otherwise both must match, so two fully INVALID pairs are equal.
            if ((AttributeType != AttributeType.INVALID && InteractiveType == InteractiveType.INVALID) || (attributeType != AttributeType.INVALID && interactiveType == InteractiveType.INVALID))
            {
                return AttributeType == attributeType;
            }
            return AttributeType == attributeType && InteractiveType == interactiveType;
        }

        public static bool operator ==(CraftingType a, CraftingType b)
        {
            // Null equals only null; a non-null left side defers to Equals, which is false for a
            // null right side.
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }

            return a.Equals(b);
        }

        public static bool operator !=(CraftingType a, CraftingType b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            // Combines the two as (91 + attribute hash) * 7 + interactive hash.
            return ((unchecked((13 * 7) + AttributeType.GetHashCode()) * 7) + InteractiveType.GetHashCode());
        }

        public override string ToString()
        {
            string attribute = Reflection.GetAttribute<DescriptionAttribute>(AttributeType).Text;
            string interactive = Reflection.GetAttribute<DescriptionAttribute>(InteractiveType).Text;

            // A blank description on one side yields the other side's text alone; with both
            // present, the localized TYPE_SENTENCE pattern receives the attribute, then the
            // interactive type.
            if (string.IsNullOrWhiteSpace(interactive))
            {
                return attribute;
            }
            if (string.IsNullOrWhiteSpace(attribute))
            {
                return interactive;
            }

            return (Localization.GetLanguageHandler().Localize("TYPE_SENTENCE")).Format(attribute, interactive);
        }

        public JObject Save()
        {
            var o = new JObject();

            // The interactive type is written under IType and the attribute type under MType.
            o.AddField("IType", JSerializer.Serialize(InteractiveType));
            o.AddField("MType", JSerializer.Serialize(AttributeType));

            return o;
        }

        public void Load(JObject data)
        {
            var iType = data.GetField("IType");
            // A missing field leaves the current value as is, and an unparseable one becomes
            // INVALID without the logging done in OnAfterDeserialize. Assigning through the
            // properties keeps the string fields in step.
            if (iType != null)
            {
                try
                {
                    InteractiveType = (InteractiveType)Enum.Parse(typeof(InteractiveType), iType.GetValue<string>(), true);
                }
                catch (ArgumentException)
                {
                    InteractiveType = InteractiveType.INVALID;
                }
            }

            var mType = data.GetField("MType");
            if (mType != null)
            {
                try
                {
                    AttributeType = (AttributeType)Enum.Parse(typeof(AttributeType), mType.GetValue<string>(), true);
                }
                catch (ArgumentException)
                {
                    AttributeType = AttributeType.INVALID;
                }
            }
        }
    }
}
