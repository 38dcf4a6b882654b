using System;
using Prinelix.UI;

namespace Prinelix.Crafting
{
	/// <summary>
	/// Raised when a pickupable enters or leaves this holder.
	/// </summary>
	public interface IHolder 
	{

		/// <summary>
		///	Attached at runtime.
		/// </summary>
		event Action<IPickupable> PickedUp;
		
		/// <summary>
		///	Attached at runtime.
		/// </summary>
		event Action<IPickupable> Dropped;
	}
}
