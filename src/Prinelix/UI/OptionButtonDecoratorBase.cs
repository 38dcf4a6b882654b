/*
 * Wraps another option button and passes every property, method and event through to it, so
 * subclasses can attach extra data to an existing button. The constructor hooks each event of the
 * wrapped button and raises the matching event of the wrapper with the wrapper as sender.
 * Listeners registered on the wrapper therefore receive this object rather than the inner button.
 * ClearEventSubscribers clears the handlers of both layers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class OptionButtonDecoratorBase : IOptionButtonViewAdapter
    {
        /// <summary>
        /// The wrapped button holds all view state; this base class keeps only its own event
        /// fields.
        /// </summary>
        private readonly IOptionButtonViewAdapter _button;

        protected OptionButtonDecoratorBase(IOptionButtonViewAdapter button)
        {
            _button = button;

            _button.ShowView += () => ShowView?.Invoke();
            _button.HideView += () => HideView?.Invoke();
            // The inner sender is discarded and replaced with this, so a handler comparing the
            // sender against the wrapper it registered on will match.
            _button.Click += (sender) => Click?.Invoke(this);
            _button.Selected += sender => Selected?.Invoke(this);
            _button.SelectionChanged += sender => SelectionChanged?.Invoke(this);
            _button.MouseEnter += sender => MouseEnter?.Invoke(this);
            _button.MouseLeave += sender => MouseLeave?.Invoke(this);
        }

        #region Interface Methods
        public Transform transform => _button.transform;
        public bool Visible => _button.Visible;
        public bool Enabled { get => _button.Enabled; set => _button.Enabled = value; }
        public bool Interactable { get => _button.Interactable; set => _button.Interactable = value; }
        public string Text { get => _button.Text; set => _button.Text = value; }
        public string GetTooltip() => _button.GetTooltip();
        public Color Color => _button.Color;
        public string SelectedText { get => _button.SelectedText; set => _button.SelectedText = value; }
        public int SelectedIndex { get => _button.SelectedIndex; set => _button.SelectedIndex = value; }
        public IOptionElementData SelectedElement => _button.SelectedElement;
        public IReadOnlyList<IOptionElementData> Elements => _button.Elements;

        public event EmptyEventHandler ShowView;
        public event EmptyEventHandler HideView;
        public event Action<object> Click;
        public event Action<ISelectableViewAdapter> Selected;
        public event Action<IOptionButtonViewAdapter> SelectionChanged;
        public event Action<ISelectableViewAdapter> MouseEnter;
        public event Action<ISelectableViewAdapter> MouseLeave;

        public void Initialize(IEnumerable<IOptionElementData> elements) => _button.Initialize(elements);
        public void Show() => _button.Show();
        public void Hide() => _button.Hide();
        public void PerformClick() => _button.PerformClick();
        public void Select() => _button.Select();

        /// <summary>
        /// Clears the wrapped button's subscribers first, then nulls each event field of the
        /// wrapper.
        /// </summary>
        public void ClearEventSubscribers()
        {
            _button.ClearEventSubscribers();

            ShowView = null;
            HideView = null;
            Click = null;
            Selected = null;
            SelectionChanged = null;
            MouseEnter = null;
            MouseLeave = null;
        }
        #endregion
    }
}
