using System;

namespace Prinelix
{
	/// <summary>
	/// Gives options to the user based off the database.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class PrefabIdPickerAttribute : Attribute
	{

	}
}
