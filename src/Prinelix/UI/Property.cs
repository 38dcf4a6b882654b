/*
 * Holds one value and raises ValueChanged with the new value, but only when a set actually changes
 * it.
 */
using System;

namespace Prinelix.UI
{
	public class Property<T>
	{
		private T _value;

		public Property(T value)
		{
			this._value = value;
		}

		public event Action<T> ValueChanged;

		public T Value
		{
			get
			{
				return this._value;
			}
			set
			{
				// object.Equals handles a null on either side, so setting 5 over 5, or null over
				// null, raises nothing.
				if (!object.Equals(this._value, value))
				{
					this._value = value;
					// The event is read once into a local, so the null check and the call use the
					// same delegate.
					Action<T> valueChanged = this.ValueChanged;
					if (valueChanged == null)
					{
						return;
					}
					valueChanged.Invoke(this._value);
				}
			}
		}

		public void ClearSubscribers()
		{
			this.ValueChanged = null;
		}

	}
}
