/*
 * Decides on a single Unity RaycastHit through the boolean result of Validate.
 */
using Prinelix.UI;
using UnityEngine;

namespace Prinelix.Crafting
{
	public interface IRaycastFilter
	{
		bool Validate(RaycastHit hit);
	}
}
