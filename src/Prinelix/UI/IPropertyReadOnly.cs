// The game's read-only view of a Property<T>: its value and the change event.
using System;

namespace Prinelix.UI
{
	/// <summary>
	/// A value that can be read and watched but not set.
	/// </summary>
	public interface IPropertyReadOnly<T>
	{
		T Value { get; }

		event Action<T> ValueChanged;
	}
}
