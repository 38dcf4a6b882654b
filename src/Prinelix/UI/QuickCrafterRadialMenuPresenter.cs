/*
 * Radial menu presenter for quick crafting that shows and hides a camera menu effect with the
 * menu. It also tags each laid-out element as Pile, Previous or Standard. PreviousComboName is
 * written by QuickCrafterMenuPresenter after each craft.
 */
using Prinelix.PostEffects;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
	public class QuickCrafterRadialMenuPresenter : RadialMenuPresenterBase<CraftingData, QuickCrafterRadialMenuElement, QuickCrafterRadialMenuViewAdapterBase>, INeedPlayerComponent
	{
		private IPlayer _player;
		private IMenuEffectsController _menuEffects;

		public string PreviousComboName { get; set; }

		IPlayer INeedPlayerComponent.Player { get { return _player; } }

		protected override void Start()
		{
			// Start falls back to the null effects controller if SetPlayer has not already
			// provided one.
			_menuEffects = _menuEffects ?? NullObject<NullMenuEffectsController>.Instance;

			base.Start();
		}

		public void SetPlayer(IPlayer player)
		{
			_player = player;
			Input = _player.Input;

			// The effects controller comes from the player's camera, and the null controller is
			// used when that component is absent.
			_menuEffects = (IMenuEffectsController)_player.PlayerCamera.Camera.GetComponent<MainMenuEffectsController>() ?? NullObject<NullMenuEffectsController>.Instance;
		}

		public override void Show()
		{
			// The blur mask is set before the effect is shown.
			_menuEffects.SetMaskTexture(View.BlurMaskTexture);

			_menuEffects.Show();

			base.Show();
		}

		public override void Hide()
		{
			// The null-conditional covers a Hide that comes before both Start and SetPlayer.
			_menuEffects?.Hide();

			base.Hide();
		}

		/// <summary>
		/// After the base layout, dynamic combinations become Pile, the combination matching
		/// PreviousComboName becomes Previous, and all others become Standard.
		/// </summary>
		protected override void Layout()
		{
			base.Layout();

			foreach(var element in ActiveElements)
			{
				if (element.SelectedValue.Value.IsDynamic)
				{
					element.ElementType = QuickCrafterRadialElementType.Pile;
				}
				else
				{
					element.ElementType = element.SelectedValue.Value.Name == PreviousComboName ? QuickCrafterRadialElementType.Previous : QuickCrafterRadialElementType.Standard;
				}
			}
		}
	}
}
