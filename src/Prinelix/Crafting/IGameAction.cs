using Prinelix.Crafting;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Holds logic for actions to be applied to objects.
	/// Returns a string or tooltip representation of it's function for use in the tooltip presentation.
	/// </summary>
	public interface IGameAction
	{
		/// <summary>
		/// Tooltip description that appears when this actions conditionals are met.
		/// </summary>
		string PlayerActionRequiredDescription { get; }

		/// <summary>
		/// Required element associated with this action.
		/// </summary>
		int ElementRequiredId { get; }

		/// <summary>
		/// Representation of what this action does.
		/// </summary>
		string ResultingActionDescription { get; }

		/// <summary>
		///	Actual action to preform.
		/// </summary>
		/// <param name="obj">Object that has the required element attacked to it.</param>
		void DoAction(IBase obj);
	}

	/// <summary>
	/// Lets an object offer its game actions for tooltips and interaction.
	/// </summary>
	public interface IGameActionProvider
	{
		System.Collections.Generic.IEnumerable<IGameAction> GetGameActions();
	}
}
