/*
 * Adapts the shared radial menu to the inventory. Before the base layout, Layout places a reserved
 * element at index 0 and the held item at index 1. Index 0 holds a storage element when the
 * inventory presenter has a destination storage, and an empty-hand element otherwise; each is
 * instantiated once and then reused. SetPlayer supplies input and the camera's menu effects
 * controller, with a null-object controller as fallback. Show and Hide also drive those effects,
 * and entering an element fills the classification and health labels.
 */
using static Options;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix.UI
{
	public class InventoryRadialMenuPresenter : RadialMenuPresenterBase<InventoryData, InventoryRadialMenuElement, InventoryRadialMenuViewAdapterBase>, INeedPlayerComponent, IHotkeySource
	{
		public InventoryMenuPresenter Inventory { get; set; }

		private IPlayer _player;
		private PostEffects.IMenuEffectsController _menuEffects;
		private InventoryRadialMenuElement _reservedElement;
		private InventoryRadialMenuElement _storageElement;
		private InventoryRadialMenuElement _emptyHandElement;

		IPlayer INeedPlayerComponent.Player { get { return _player; } }
		/// <summary>
		/// Gives the value of the current element's selection, or null when any link in that chain
		/// is missing.
		/// </summary>
		IPickupable IHotkeySource.CurrentObject { get { return CurrentElement?.SelectedValue?.Value; } }

		protected override void Start()
		{
			// Keeps _menuEffects non-null after Start even if SetPlayer has not run, so Show can
			// call it.
			_menuEffects = _menuEffects ?? NullObject<PostEffects.NullMenuEffectsController>.Instance;

			base.Start();
		}

		public void SetPlayer(IPlayer player)
		{
			_player = player;
			Input = _player.Input;
			_menuEffects = (PostEffects.IMenuEffectsController)_player.PlayerCamera.Camera.GetComponent<PostEffects.MainMenuEffectsController>() ?? NullObject<PostEffects.NullMenuEffectsController>.Instance;
		}

		[SerializeField]
		public InteracterUnityEvent _openTrophy = null;

		protected override void Layout()
		{
			if (!Inventory.DestinationStorage.IsNullOrDestroyed())
			{
				if (_storageElement == null)
				{
					_storageElement = Instantiate(View.StorageElementPrefab);
				}
				// The storage element is re-initialized on every layout with the current
				// destination; the empty-hand element is initialized only once.
				_storageElement.Initialize(new List<InventoryData>() { new StorageInventoryData<IPickupable>(Inventory.DestinationStorage) });
				_reservedElement = _storageElement;
			}
			else
			{
				if (_emptyHandElement == null)
				{
					_emptyHandElement = Instantiate(View.EmptyHandElementPrefab);
					_emptyHandElement.Initialize(new List<InventoryData>() { new EmptyHandInventoryData() });
				}
				_reservedElement = _emptyHandElement;
			}
			InsertElement(_reservedElement, 0);

			// Takes an element from the pool and fills it with the holder's current object each
			// time the layout runs.
			InventoryRadialMenuElement holdingElement = PopElement();
			holdingElement.Initialize(new List<InventoryData>() { new HoldingItemInventoryData( _player.Holder.CurrentObject) });
			InsertElement(holdingElement, 1);

			base.Layout();
		}

        public override void Show()
        {
			_menuEffects.SetMaskTexture(View.BlurMaskTexture);
			_menuEffects.Show();
			// Raised with the player on every Show.
			_openTrophy?.Invoke(_player);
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

			if (element.SelectedValue == null)
			{
				return;
			}

			View.ClassificationLabel.Text = element.SelectedValue.GetClassification();
			// The localized health term is used as a format string, and the health value is placed
			// into it.
			View.HealthLabel.Text = Language.Localization.GetLanguageHandler().Localize(element.SelectedValue.GetHealth()).Format(element.SelectedValue.GetHealthValue());
		}
	}
}
