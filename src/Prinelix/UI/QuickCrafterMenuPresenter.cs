/*
 * Opens a radial quick-craft menu when the Craft button is held and crafts the chosen combination
 * when it is released. Update runs a small state machine. A press starts a timer, a release before
 * 0.25 s raises CrafterKeyFellThrough, and holding past it fetches combinations and calls Show, or
 * invokes _declined when there are none. While the menu is open, releasing the button selects,
 * hides and crafts. SetPlayer must run before Update, because Update reads _player on every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Events;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.UI
{
	public class QuickCrafterMenuPresenter : MonoBehaviour, INeedPlayerComponent
	{
		[SerializeField]
		private QuickCrafterRadialMenuPresenter _radialPresenter;

		/// <summary>
		/// True from a successful Show until Hide, and Hide returns early while it is false.
		/// </summary>
		private bool _open;
		private IPlayer _player;
		private Crafter _crafter;

		/// <summary>
		/// Set by a Craft press and cleared once the hold is resolved; _timer counts seconds since
		/// that press.
		/// </summary>
		private bool _time;
		private float _timer;
		/// <summary>
		/// One single-item list per combination, rebuilt each time the hold passes the threshold.
		/// </summary>
		private IList<IList<CraftingData>> _craftingData;
		/// <summary>
		/// The combination last reported by the radial presenter's SelectionChanged; it is cleared
		/// after a release craft.
		/// </summary>
		private CraftingCombination _currentCombination;
		/// <summary>
		/// Invoked when the hold passes the threshold but no combinations are available.
		/// </summary>
		[SerializeField]
		private UnityEvent _declined;
		/// <summary>
		/// When false, a long hold ends without opening or declining.
		/// </summary>
		public bool CanOpen { get; set; } = true;

		public bool Open { get { return _open; } }

		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		/// <summary>
		/// Raised when Craft is released within 0.25 s, which lets other handlers treat it as a
		/// tap.
		/// </summary>
		public event EmptyEventHandler CrafterKeyFellThrough;

		protected virtual void OnCrafterKeyFellThrough()
		{
			if(CrafterKeyFellThrough != null)
			{
				CrafterKeyFellThrough();
			}
		}

		/// <summary>
		/// Hides the radial menu at start, so it only appears through Show.
		/// </summary>
		private void Start()
		{
			_radialPresenter.Title = "QUICK_CRAFT_MENU_TITLE";

			_radialPresenter.SelectionChanged += RadialPresenter_SelectionChanged;
			_radialPresenter.ElementClick += RadialPresenter_ElementClick;

			_radialPresenter.Hide();
		}

		/// <summary>
		/// Caches the player's crafter, which GetCraftingData and the craft calls use.
		/// </summary>
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_crafter = _player.Crafter;
		}

		private void OnDestroy()
		{
			_radialPresenter.SelectionChanged -= RadialPresenter_SelectionChanged;
			_radialPresenter.ElementClick -= RadialPresenter_ElementClick;
		}

		private void Update()
		{
			// Being knocked out closes an open menu right away.
			if (_open && _player.Statistics.KnockedOut)
			{
				Hide();
				return;
			}

			if (_time)
			{
				_timer += Time.deltaTime;

				// The hold resolves when it passes 0.25 s or when the button is released. For
				// example, a release at 0.1 s counts as a tap, and a hold to 0.3 s opens the menu.
				if (_timer > 0.25f || !_player.Input.GetButton((int)RewiredConsts.Action.Craft))
				{
					_time = false;

					// A tap raises the event and stops; a long hold still stops here if CanOpen is
					// false.
					if (_timer < 0.25f)
					{
						OnCrafterKeyFellThrough();

						return;
					}
					else if (!CanOpen) { return; }

					_craftingData = GetCraftingData();

					if (_craftingData != null && _craftingData.Count > 0)
					{
						Show();
					}
					else
					{
						UnityEvent d = _declined;
						if (d != null)
						{
							d.Invoke();
						}
					}
				}

				// While the hold is being timed, nothing below runs, including the open-menu
				// handling.
				return;
			}

			// A new press only starts timing; it is seen when the timer is idle, so either before
			// opening or while the menu is open.
			if (_player.Input.GetButtonDown((int)RewiredConsts.Action.Craft))
			{
				_timer = 0.0f;
				_time = true;
			}

			if (!_open)
			{
				return;
			}

			_radialPresenter.UpdateSelector();

			// Releasing Craft with the menu open commits the selection under the selector.
			if (!_player.Input.GetButton((int) RewiredConsts.Action.Craft))
			{
				_radialPresenter.SelectCurrentElement();

				Hide();

				// Remembering the crafted name moves that combination to the front next time and
				// marks it Previous.
				if (_currentCombination != null)
				{
					_crafter.ReplicatedCraft(_currentCombination);

					_radialPresenter.PreviousComboName = _currentCombination.Name;

					_currentCombination = null;
				}
				else
				{
					// With no selection, the player UI is refreshed, because Show cleared it with
					// RefreshUIMode.Clear.
					_player.PlayerUI.Refresh(RefreshUIMode.Refresh);
				}
			}
		}
		private void OnQuickCrafterMenuOpen()
		{
			EventManager.RaiseEvent(new QuickCrafterMenuOpenedEvent());
		}
		/// <summary>
		/// Any focus change, gained or lost, closes the menu.
		/// </summary>
		private void OnApplicationFocus(bool hasFocus)
		{
			Hide();
		}

		/// <summary>
		/// Switches input from gameplay to menu maps, clears the player UI and feeds _craftingData
		/// to the radial menu.
		/// </summary>
		public void Show()
		{
			// It refuses while the player is knocked out or in a cutscene, and _open stays false.
			if(_player.Statistics.KnockedOut || _player.Movement.IsInCutscene)
			{
				return;
			}

			_player.Input.SetAndCacheMapsEnabled(true, (int)RewiredConsts.MapCategory.MenuCategory);
			_player.Input.SetAndCacheMapsEnabled(false, (int)RewiredConsts.MapCategory.GameplayCategory);
			_player.Input.SetCursorEnabled(false);

			_player.PlayerUI.Refresh(RefreshUIMode.Clear);
			_radialPresenter.Initialize(_craftingData);
			_radialPresenter.Show();

			_open = true;

			OnQuickCrafterMenuOpen();
		}

		/// <summary>
		/// Reverses Show's input map swap; the cursor stays disabled in both states.
		/// </summary>
		public void Hide()
		{
			if (!_open)
			{
				return;
			}

			_player.Input.SetAndCacheMapsEnabled(false, (int)RewiredConsts.MapCategory.MenuCategory);
			_player.Input.SetAndCacheMapsEnabled(true, (int)RewiredConsts.MapCategory.GameplayCategory);
			_player.Input.SetCursorEnabled(false);

			_radialPresenter.Hide();

			_open = false;
		}
		
		/// <summary>
		/// Skips lockable combinations and sorts the previous combination first. OrderByDescending
		/// on a bool puts true first and keeps the rest in order, so [A, B, C] with previous B
		/// becomes [B, A, C].
		/// </summary>
		private IList<IList<CraftingData>> GetCraftingData()
		{
			var combinations = _crafter.ReplicatedGetCraftingCombinations();

			if (combinations != null && combinations.Count > 0)
			{
				var data = new List<IList<CraftingData>>();

				var orderedCombinations = combinations
					.Where(combo => !combo.Lockable)
					.OrderByDescending(combo => combo.Name == _radialPresenter.PreviousComboName);

				foreach (var combination in orderedCombinations)
				{
					var craftingData = new CraftingData();
					craftingData.Value = combination;

					data.Add(new List<CraftingData>() { craftingData });
				}

				return data;
			}

			// Null rather than an empty list when the crafter reports nothing, and Update checks
			// for both.
			return null;
		}

		/// <summary>
		/// Tracks the element under the selector so that a release can craft it.
		/// </summary>
		private void RadialPresenter_SelectionChanged(IRadialMenuElement<CraftingData> element)
		{
			_currentCombination = element.SelectedValue.Value;
		}

		/// <summary>
		/// A click crafts at once, hides the menu first and records the name for ordering.
		/// </summary>
		private void RadialPresenter_ElementClick(IRadialMenuElement<CraftingData> element)
		{
			Hide();

			var combination = element.SelectedValue.Value;
			_crafter.ReplicatedCraft(combination);

			_radialPresenter.PreviousComboName = combination.Name;
		}
	}
}
