/*
 * Button adapter that shows its text through a label component and carries a Type and an Info that
 * its owner sets. The label comes from the serialized field or, failing that, from a TLabel
 * component on the same GameObject.
 */
using UnityEngine;
using System;
using Prinelix;
using Sirenix.Utilities;
using UnityEngine.EventSystems;
using Rewired;
using UnityEngine.UI;

namespace Prinelix.UI {
    public abstract class InputFieldButtonBase<TLabel>: UButtonViewAdapter, IInputFieldButtonViewAdapter
        where TLabel : MonoBehaviour, ILabelViewAdapter {
        [SerializeField]
        private TLabel _label;

        protected TLabel Label {
            get {
                if (!_label) { _label = GetComponent<TLabel>(); }
                return _label;
            }
        }

        Transform IViewAdapter.transform { get { return base.transform; } }

        public string Text {
            get { return Label.Text; }
            set { Label.Text = value; }
        }
        public InputFieldButtonType Type { get; set; }
        public InputFieldButtonInfo Info { get; set; }
    }
}
