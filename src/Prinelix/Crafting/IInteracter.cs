/*
 * Raises GetInteractionActions with an IBase, so each subscriber receives the object in question.
 */
using System;
using Prinelix.Crafting;

namespace Prinelix.Crafting
{
	public interface IInteracter
	{
		event Action<IBase> GetInteractionActions;
	}
}
