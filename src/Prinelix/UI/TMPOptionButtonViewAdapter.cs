/*
 * A button that cycles through a list of options. Each click advances SelectedIndex, wrapping past
 * the end back to 0. It shows the chosen element's text in a second label and raises
 * SelectionChanged. Initialize replaces the list and selects the first element without raising the
 * event. Text goes to the main label, which falls back to a TMPLabelViewAdapter on the same
 * object. Pointer and select callbacks are forwarded to the inherited events.
 */
using System;
using System.Collections.Generic;
using Prinelix.UI;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
    public class TMPOptionButtonViewAdapter : UButtonViewAdapter, IOptionButtonViewAdapter, IOptionWidgetViewAdapter, ISelectableViewAdapter, IViewAdapter, IButtonViewAdapter, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, ISelectHandler
    {
        [SerializeField]
        private TMPLabelViewAdapter _label;

        [SerializeField]
        private TMPLabelViewAdapter _selectionLabel;

        private List<IOptionElementData> _elements = new List<IOptionElementData>();

        /// <summary>
        /// -1 means nothing is selected until Initialize receives at least one element.
        /// </summary>
        private int _selectedIndex = -1;

        protected ILabelViewAdapter Label
        {
            get
            {
                if (!_label)
                {
                    _label = GetComponent<TMPLabelViewAdapter>();
                }
                return _label;
            }
        }

        public string Text
        {
            get
            {
                return Label.Text;
            }
            set
            {
                Label.Text = value;
            }
        }

        public override bool Interactable
        {
            get
            {
                return Button.interactable;
            }
            set
            {
                Button.interactable = value;
            }
        }

        public IReadOnlyList<IOptionElementData> Elements => _elements;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Ignored when the value is unchanged or there are fewer than two elements. For
                // example, with 3 elements a click from index 2 sets 3, which wraps to 0.
                if (_selectedIndex != value && _elements != null && _elements.Count > 1)
                {
                    _selectedIndex = value;
                    if (_selectedIndex > _elements.Count - 1)
                    {
                        _selectedIndex = 0;
                    }
                    // Negative values also become 0, not the last element.
                    if (_selectedIndex < 0)
                    {
                        _selectedIndex = 0;
                    }
                    _selectionLabel.Text = _elements[_selectedIndex].Text;
                    this.OnSelectionChanged(this);
                }
            }
        }

        public string SelectedText
        {
            get
            {
                return _selectionLabel.Text;
            }
            set
            {
                _selectionLabel.Text = value;
            }
        }

        public IOptionElementData SelectedElement
        {
            get
            {
                // Returns null for an empty list; otherwise indexes with _selectedIndex, which
                // Initialize sets to 0.
                if (_elements.Count <= 0)
                {
                    return null;
                }
                return _elements[_selectedIndex];
            }
        }

        public event Action<IOptionButtonViewAdapter> SelectionChanged;

        protected virtual void OnSelectionChanged(IOptionButtonViewAdapter sender)
        {
            this.SelectionChanged?.Invoke(sender);
        }

        public void Initialize(IEnumerable<IOptionElementData> items)
        {
            _elements.Clear();
            _elements.AddRange(items);
            // An empty list leaves the previous _selectedIndex and selection label unchanged.
            IOptionElementData optionElementData = _elements.FirstOrDefault_NonAlloc();
            if (optionElementData != null)
            {
                _selectionLabel.Text = optionElementData.Text;
                _selectedIndex = 0;
            }
        }

        protected override void OnDestroy()
        {
            // Clears this class's own event, then lets the base class clear its events.
            SelectionChanged = null;
            base.OnDestroy();
        }

        public string GetTooltip()
        {
            if (_elements == null || _elements.Count == 0)
            {
                return string.Empty;
            }
            return _elements[SelectedIndex].Tooltip;
        }

        protected override void OnClick(object sender)
        {
            // Advances before the base click handling, so the selection has already changed when
            // that runs.
            SelectedIndex++;
            base.OnClick(sender);
        }

        /// <summary>
        /// Re-implemented here so Unity's callbacks reach the inherited OnMouseEnter, OnMouseLeave
        /// and OnSelected raisers.
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter(this);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            OnMouseLeave(this);
        }

        void ISelectHandler.OnSelect(BaseEventData eventData)
        {
            OnSelected(this);
        }
    }
}
