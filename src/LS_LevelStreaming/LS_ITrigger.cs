/*
 * Trigger contract with a single query that reports whether the trigger is visible.
 */
using UnityEngine;

namespace LS_LevelStreaming
{
	public interface LS_ITrigger
	{
		bool IsVisible();
	}
}
