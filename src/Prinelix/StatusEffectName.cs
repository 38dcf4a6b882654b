/*
 * String names for status effects, grouped into positive and negative regions. Each constant's
 * value is the same text as its own identifier.
 */
namespace Prinelix
{
	public static class StatusEffectName
	{
		#region positive 
		/// <summary>
		/// The positive region holds five effects, from HEALTH_REGENERATION to SPLINT.
		/// </summary>
		public const string HEALTH_REGENERATION = "HEALTH_REGENERATION";
		public const string SUNBLOCK = "SUNBLOCK";
		public const string SHARK_REPELLENT = "SHARK_REPELLENT";
		public const string BOOST_BREATH = "BOOST_BREATH";
		public const string SPLINT = "SPLINT";
		#endregion

		#region negative
		/// <summary>
		/// Negative effects. As const strings, these values are copied into callers at compile
		/// time, so renaming a value requires rebuilding its users.
		/// </summary>
		public const string TIRED = "TIRED";
		public const string BLEEDING = "BLEEDING";
		public const string STARVING = "STARVING";
		public const string DEHYDRATION = "DEHYDRATION";
		public const string BROKEN_BONES = "BROKEN_BONES";
		public const string ILLNESS = "ILLNESS";
		public const string HYPOTHERMIA = "HYPOTHERMIA";
		public const string POISON = "POISON";
		public const string DROWNING = "DROWNING";
		public const string SUNSTROKE = "SUNSTROKE";
		public const string DIARRHOEA = "DIARRHOEA";
		public const string MALNUTRITION = "MALNUTRITION";
		#endregion
	}
}
