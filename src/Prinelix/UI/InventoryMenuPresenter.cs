/*
 * Runs the backpack radial menu for one player. SetPlayer binds the player's slot storage and
 * builds a toggle or rocker input handler from the options. Update polls that handler every frame
 * and, while the menu is open, forwards selector and navigation input. Show opens the storage for
 * replication, swaps input maps and fills the radial presenter with one list per slot; Hide undoes
 * the map swap and hides the view. Close runs when the open key is released: it commits the
 * current element, closes the storage and the storage menu, and clears DestinationStorage, but it
 * does not call Hide.
 */
using Prinelix.Events;
using Prinelix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using static Options;

namespace Prinelix.UI
{
	public class InventoryMenuPresenter : MonoBehaviour, IRadialMenuController, INeedPlayerComponent
	{
		[SerializeField]
		private InventoryRadialMenuPresenter _radialPresenter;
		[SerializeField]
		private StorageMenuPresenter _storagePresenter = null;

		/// <summary>
		/// The player's own inventory slots, set in SetPlayer; GetInventoryData builds the menu
		/// from them.
		/// </summary>
		public ISlotStorage<IPickupable> Storage { get; private set; }
		/// <summary>
		/// When this is set and not destroyed, clicking an item pushes it here instead of selecting
		/// it. Close resets it to null.
		/// </summary>
		public ISlotStorage<IPickupable> DestinationStorage { get; set; }

		public OpenState Open
		{
			get
			{
				if (!_open)
				{
					return OpenState.Close;
				}

				return OpenState.Open;
			}
		}

		private bool _open = false;

		private IPlayer _player;

		private RadialMenuInput _input;

		/// <summary>
		/// One-frame skip flag: SuspendInputThisFrame sets it, and the next Update clears it and
		/// does nothing else.
		/// </summary>
		private bool _suspendInputThisFrame = false;

		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		private void Start()
		{
			_radialPresenter.Inventory = this;
			_radialPresenter.Title = "INVENTORY_MENU_BACKPACK_TITLE";
			_radialPresenter.SelectionChanged += RadialPresenter_SelectionChanged;
			_radialPresenter.ElementClick += RadialPresenter_ElementClick;
			_radialPresenter.ElementSecondaryClick += RadialPresenter_ElementSecondaryClick;
			_radialPresenter.ElementSecondaryShortPress += RadialPresenter_ElementSecondaryShortPress;
			_radialPresenter.Hide();

            // Applying options can change the toggle setting, so the input handler is rebuilt on
            // every apply.
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
		}

		/// <summary>
		/// Must run before Update, Show or an options event, because those read _player, Storage
		/// and _input.
		/// </summary>
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			Storage = _player.Inventory.GetSlotStorage();
			InitializeInput(_player.Input);
		}

		private void OnDestroy()
		{
			_input.OpenKeyUp -= RadialMenuInput_OpenKeyUp;
			_radialPresenter.SelectionChanged -= RadialPresenter_SelectionChanged;
			_radialPresenter.ElementClick -= RadialPresenter_ElementClick;
			_radialPresenter.ElementSecondaryClick -= RadialPresenter_ElementSecondaryClick;
			_radialPresenter.ElementSecondaryShortPress -= RadialPresenter_ElementSecondaryShortPress;
            EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent);
		}

		/// <summary>
		/// Unsubscribes the old handler before replacing it, so a replaced handler can no longer
		/// raise Close.
		/// </summary>
		private void InitializeInput(Rewired.Player input)
		{
			if (_input != null)
			{
				_input.OpenKeyUp -= RadialMenuInput_OpenKeyUp;
			}

			// Only the Yes setting picks the toggle handler; any other value falls through to the
			// rocker handler.
			if (Options.InputSettings.ToggleRadialMenus == ToggleRadialMenus.Yes)
			{
				_input = new ToggleRadialMenuInput(this, input);
				_input.OpenKeyUp += RadialMenuInput_OpenKeyUp;
				return;
			}

			_input = new RockerRadialMenuInput(this, input);
			_input.OpenKeyUp += RadialMenuInput_OpenKeyUp;
		}

		private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
		{
			InitializeInput(_player.Input);
		}

		private void Update()
		{
			if (_suspendInputThisFrame)
			{
				_suspendInputThisFrame = false;
				return;
			}

			// While the storage menu is open, this presenter ignores all input, including the
			// knockout check.
			if (_storagePresenter.Open.IsOpen())
			{
				return;
			}
			// A knockout while the menu is open forces Hide before any input is read for that
			// frame.
			if (_open && _player.Statistics.KnockedOut)
			{
				Hide();
				return;
			}

			// Runs whether or not the menu is open, so the open key is also watched while the menu
			// is closed.
			_input.CheckInput();

            if (!_open)
            {
				return;
			}

			_radialPresenter.UpdateSelector();

			// A positive press moves left and a negative press moves right; the else-if allows at
			// most one step per frame.
			if (_player.Input.GetButtonDown(RewiredAction.Radial_Menu_Navigation))
			{
				_radialPresenter.NavigateLeft();
			}
			else if (_player.Input.GetNegativeButtonDown(RewiredAction.Radial_Menu_Navigation))
			{
				_radialPresenter.NavigateRight();
			}
		}

		public void SuspendInputThisFrame()
		{
			_suspendInputThisFrame = true;
		}

		private void RadialMenuInput_OpenKeyUp()
		{
			Close();
		}

		/// <summary>
		/// Any focus change, gained or lost, closes the menu and then hides it.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus)
		{
			Close();
			Hide();
		}

		/// <summary>
		/// Builds one inner list per slot, in GetSlots order, with each object wrapped in
		/// InventoryData. For example, slots holding 2 items and 0 items give [[a, b], []].
		/// </summary>
		private IList<IList<InventoryData>> GetInventoryData()
		{
			IList<IList<InventoryData>> data = new List<IList<InventoryData>>();

			foreach (StorageSlot<IPickupable> slot in Storage.GetSlots())
			{
				List<InventoryData> slotData = new List<InventoryData>();

				foreach (IPickupable obj in slot.Objects)
				{
					InventoryData datum = new InventoryData(obj);
					slotData.Add(datum);
				}

				data.Add(slotData);
			}

			return data;
		}

		public void Show()
		{
			// Refused while knocked out, while the game is paused or during a cutscene.
			if (_player.Statistics.KnockedOut ||
				MainMenuPresenter.Instance.IsGamePaused ||
				_player.Movement.IsInCutscene)
			{
				return;
			}

			// Also refused when already open, or on the frame the escape button goes down.
			if (_open || _player.Input.GetButtonDown(RewiredAction.UI_Escape))
			{
				return;
			}

			Storage.ReplicatedOpen(_player.Id);

			// Enables map category 1 and disables 0; Hide makes the reverse pair of calls.
			_player.Input.SetAndCacheMapsEnabled(true, 1);
			_player.Input.SetAndCacheMapsEnabled(false, 0);
			_player.Input.SetCursorEnabled(false);
			_player.PlayerUI.Refresh(RefreshUIMode.Clear);

			IList<IList<InventoryData>> data = GetInventoryData();

			_radialPresenter.Initialize(data);
			_radialPresenter.Show();

			// Set only after the view is shown, so the earlier guard stops a second Show from
			// running twice.
			_open = true;
		}

		public void Close()
		{
            // The current element is committed only while the menu is open.
            if (_open)
            {
                _radialPresenter.SelectCurrentElement();
            }

            // The storage is closed whenever it reports opened, whether or not _open is set.
            if (Storage.IsOpened)
			{
				Storage.ReplicatedClose();
			}

            if (_open)
            {
				_storagePresenter.Close();
			}

			// Cleared on every Close, so the next Layout puts the empty-hand element at index 0
			// instead of the storage element.
			DestinationStorage = null;
		}

		public void Hide()
		{
			if (!_open)
			{
				return;
			}

			_player.Input.SetAndCacheMapsEnabled(false, 1);
			_player.Input.SetAndCacheMapsEnabled(true, 0);
			_player.Input.SetCursorEnabled(false);
			_player.PlayerUI.Refresh(RefreshUIMode.Refresh);
			_radialPresenter.Hide();
			_open = false;
		}

		private void RadialPresenter_SelectionChanged(IRadialMenuElement<InventoryData> element)
		{
			// Selecting the storage element does nothing. Any other element with a value selects
			// that item in Storage through the replicated call.
			StorageRadialMenuElement elem = element as StorageRadialMenuElement;
			if (!elem)
			{
				if (element.SelectedValue == null)
				{
					return;
				}

				IPickupable value = element.SelectedValue.Value;
				Storage.ReplicatedSelect(value);
			}
		}

		private void RadialPresenter_ElementClick(IRadialMenuElement<InventoryData> element)
		{
			if (element.SelectedValue == null)
			{
				return;
			}

			StorageRadialMenuElement elem = element as StorageRadialMenuElement;
			// Clicking the storage element hides this menu and opens the storage menu on
			// DestinationStorage, with the player's Storage as that menu's destination.
			if (elem)
			{
				Hide();

				_storagePresenter.DestinationStorage = Storage;
				_storagePresenter.Show(DestinationStorage);
				return;
			}

			IPickupable value = element.SelectedValue.Value;

			// With a destination set, the item is released from the hand and pushed, then the menu
			// is rebuilt in place. If CanPush refuses, nothing changes and the menu stays open.
			if (!DestinationStorage.IsNullOrDestroyed())
			{
				if (DestinationStorage.CanPush(value))
				{
					_player.Holder.ReplicatedRelease(value);
					DestinationStorage.ReplicatedPush(value);

					IList<IList<InventoryData>> data = GetInventoryData();

					_radialPresenter.Initialize(data);
					_radialPresenter.Refresh();
				}

				return;
			}

			// Without a destination, the clicked item becomes the selection and the menu hides.
			Storage.ReplicatedSelect(value);
			Hide();
		}

		private void RadialPresenter_ElementSecondaryClick(IRadialMenuElement<InventoryData> element)
		{

		}

		private void RadialPresenter_ElementSecondaryShortPress(IRadialMenuElement<InventoryData> element)
		{
			// The null-conditional gives null for an element without a value, and that case
			// returns early. Otherwise the held item is released and the menu is rebuilt without
			// closing.
			IPickupable value = element.SelectedValue?.Value;
			if (value.IsNullOrDestroyed())
			{
				return;
			}

			_player.Holder.ReplicatedRelease(value);

			IList<IList<InventoryData>> data = GetInventoryData();

			_radialPresenter.Initialize(data);
			_radialPresenter.Refresh();
		}
	}
}
