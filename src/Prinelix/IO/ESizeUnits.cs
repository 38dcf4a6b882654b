// The units a byte count is shown in.
namespace Prinelix.IO
{
	/// <summary>
	/// Each unit is 1024 of the one before.
	/// </summary>
	public enum ESizeUnits
	{
		Byte,
		KB,
		MB,
		GB,
		TB
	}
}
