/*
 * Runs deferred loading actions without letting them throw: a null action or any exception from it
 * is logged through Debug.LogError, and control returns to the caller normally.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using System;
using Prinelix.Utilities;
using Renmelia;

namespace Prinelix.Serialization
{
	/// <summary>
	/// Executing loading actions utilities.
	/// </summary>
	public static class LoadingActionUtilities
	{
		public static void ExecuteDeferredAction(this Action action)
		{
			if (action == null)
			{
				Debug.LogError("LoadingActionUtilities::ExecuteDeferredAction:: Action is null.");
				return;
			}

			// Catching every exception means a failing action cannot interrupt the caller, which
			// may be running several actions in turn.
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogError("LoadingActionUtilities::ExecuteDeferredAction:: " + e);
			}
		}
	}
}
