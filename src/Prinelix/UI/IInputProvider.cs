/*
 * Input abstraction exposing only AnyKey, a read-only flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prinelix.UI
{
	public interface IInputProvider
	{
		#region Properties

		bool AnyKey { get; }

		#endregion
	}
}
