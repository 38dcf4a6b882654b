/*
 * Plant kinds, each tagged with an uppercase key, except NONE, whose strings are both empty.
 */
namespace Prinelix
{
	public enum PlantType
	{
		/// <summary>
		/// NONE is fixed at 0 and later values count up from it, so Kura is 1 and Yucca is 9.
		/// </summary>
		[Description("", "")]
		NONE = 0,
		[Description("PLANT_TYPE_KURA", "")]
		Kura,
		[Description("PLANT_TYPE_QUWAWA", "")]
		Quwawa,
		[Description("PLANT_TYPE_WAVULAVULA", "")]
		Wavulavula,
		[Description("PLANT_TYPE_COCA", "")]
		Coca,
		[Description("PLANT_TYPE_POTATO", "")]
		Potato,
		[Description("PLANT_TYPE_ALOE", "")]
		Aloe,
		[Description("PLANT_TYPE_AJUGA", "")]
		Ajuga,
		[Description("PLANT_TYPE_PIPI", "")]
		Pipi,
		[Description("PLANT_TYPE_YUCCA", "")]
		Yucca
	}
}
