/*
 * Wraps a legacy Unity Text component, mapping Text, Color and Enabled onto it.
 */
using Prinelix.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    [RequireComponent(typeof(Text))]
    public class ULabelViewAdapter : LabelViewAdapterBase<Text>
    {
        public override string Text
        {
            get
            {
                return TextField.text;
            }
            set
            {
                TextField.text = value;
            }
        }

        public override Color Color
        {
            get
            {
                return TextField.color;
            }
            set
            {
                TextField.color = value;
            }
        }

        /// <summary>
        /// Enabled toggles only the Text component. A disabled label stops drawing, but its object
        /// stays active.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return TextField.enabled;
            }
            set
            {
                TextField.enabled = value;
            }
        }
    }
}
