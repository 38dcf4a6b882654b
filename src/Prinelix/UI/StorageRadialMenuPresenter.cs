/*
 * Storage radial menu built on the generic radial presenter. It places a reused backpack entry at
 * index 0 on every layout, drives blur effects from the player's camera while the menu is shown,
 * and fills the classification and health labels when an element is entered. SetPlayer supplies
 * input and the effects controller, and a null-object controller stands in when none is found.
 */
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.PostEffects;
using Prinelix.Language;

namespace Prinelix.UI
{
    public class StorageRadialMenuPresenter : RadialMenuPresenterBase<InventoryData, InventoryRadialMenuElement, InventoryRadialMenuViewAdapterBase>, INeedPlayerComponent
    {
        #region Fields

        private IPlayer _player;

        private IMenuEffectsController _menuEffects;

        private InventoryRadialMenuElement _backpackElement;
        #endregion

        #region INeedPlayerComponent

        IPlayer INeedPlayerComponent.Player
        {
            get { return _player; }
        }

        #endregion

        #region MonoBehaviour Callbacks
        protected override void Start()
        {
            // Falls back to the null controller if SetPlayer has not supplied one, so Show can
            // call it without a null check.
            _menuEffects = _menuEffects ?? NullObject<NullMenuEffectsController>.Instance;
            base.Start();
        }

        #endregion

        #region INeedPlayerComponent

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            Input = _player.Input;
            IMenuEffectsController menuEffects = _player.PlayerCamera.Camera.GetComponent<MainMenuEffectsController>();
            _menuEffects = menuEffects ?? NullObject<NullMenuEffectsController>.Instance;
        }

        #endregion

        protected override void Layout()
        {
            if (_backpackElement == null)
            {
                // Created once from the empty-hand prefab, holding a single BackpackInventoryData,
                // and reused on every later Layout.
                _backpackElement = Instantiate(View.EmptyHandElementPrefab);
                _backpackElement.Initialize(new List<InventoryData>
                {
                    new BackpackInventoryData()
                });
            }
            // Inserted at position 0 on each Layout before the base layout runs.
            InsertElement(_backpackElement, 0);

            base.Layout();
        }

        public override void Show()
        {
            _menuEffects.SetMaskTexture(View.BlurMaskTexture);
            _menuEffects.Show();
            base.Show();
        }

        public override void Hide()
        {
            _menuEffects?.Hide();
            base.Hide();
        }

        protected override void Clear()
        {
            base.Clear();
            View.ClassificationLabel.Text = string.Empty;
            View.HealthLabel.Text = string.Empty;
        }

        protected override void Element_Enter(InventoryRadialMenuElement element)
        {
            base.Element_Enter(element);

            // An element with no selected value leaves the labels as the base handler set them.
            if (element.SelectedValue == null)
                return;

            View.ClassificationLabel.Text = element.SelectedValue.GetClassification();
            // The localized health text is used as a format string, with the health value as its
            // argument.
            View.HealthLabel.Text = string_safemethods.Format(
                Localization.GetLanguageHandler().Localize(element.SelectedValue.GetHealth()),
                element.SelectedValue.GetHealthValue());
        }
    }
}
