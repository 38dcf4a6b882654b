namespace Epic.OnlineServices
{
	/// <summary>
	/// Implicit values 0 to 3 follow declaration order; reordering changes what each number means.
	/// </summary>
	public enum AttributeType
	{
		/// <summary>
		/// Stores the attribute as a boolean type. This value will be serialized as a string.
		/// </summary>
		Boolean,

		/// <summary>
		/// Stores the attribute as a 64 bit signed integer type
		/// </summary>
		Int64,

		/// <summary>
		/// Stores the attribute as a double precision floating point type. This value will be serialized as a string.
		/// </summary>
		Double,

		/// <summary>
		/// Stores the attribute as a string type
		/// </summary>
		String
	}
}
