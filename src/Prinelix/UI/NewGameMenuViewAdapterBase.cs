/*
 * Declares the new game menu contract: option buttons for mode, difficulty, world, two gender
 * choices, permadeath, wildlife and starting crate; kick, start and back buttons; a title; and a
 * lobby details group with a copy-code button and name, region, ping and code labels.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class NewGameMenuViewAdapterBase : MenuViewAdapterBase
    {
		public abstract IOptionButtonViewAdapter ModeOptionButton { get; }
		public abstract IOptionButtonViewAdapter DifficultyOptionButton { get; }
		public abstract IOptionButtonViewAdapter WorldOptionButton { get; }
		public abstract IOptionButtonViewAdapter GenderOptionButton { get; }
		public abstract IOptionButtonViewAdapter Gender2OptionButton { get; }
		public abstract IOptionButtonViewAdapter PermadeathOptionButton { get; }
		public abstract IOptionButtonViewAdapter WildlifeOptionButton { get; }
		public abstract IOptionButtonViewAdapter StartingCrateOptionButton { get; }
		public abstract ILabelButtonViewAdapter KickButton { get; }
		public abstract ILabelButtonViewAdapter StartButton { get; }
		public abstract ILabelButtonViewAdapter BackButton { get; }
		public abstract ILabelViewAdapter TitleLabel { get; }
		public abstract GameObject LobbyDetails { get; }
		public abstract IButtonViewAdapter CopyCodeButton { get; }
		public abstract ILabelViewAdapter LobbyNameLabel { get; }
		public abstract ILabelViewAdapter RegionLabel { get; }
		public abstract ILabelViewAdapter PingLabel { get; }
		public abstract ILabelViewAdapter CodeLabel { get; }

		/// <summary>
		/// Sets the tooltip text; how it is displayed is up to the subclass.
		/// </summary>
		public abstract void SetTooltip(string tooltip);
	}
}
