/*
 * String constants keyed by player status, each value being the member name prefixed with STATUS_,
 * for example TIRED holding STATUS_TIRED.
 */
namespace Prinelix {
  public static class PlayerSpeechTags {
    /// <summary>
    /// These are const, so their values are compiled into the code that uses them, and changing one
    /// means rebuilding every assembly that references it.
    /// </summary>
    public const string HEALTH_REGENERATION = "STATUS_HEALTH_REGENERATION";
    public const string TIRED = "STATUS_TIRED";
    public const string STARVING = "STATUS_STARVING";
    
    public const string DIARRHOEA = "STATUS_DIARRHOEA";
    public const string DEHYDRATION = "STATUS_DEHYDRATION";
    public const string BROKEN_BONES = "STATUS_BROKEN_BONES";
    public const string ILLNESS = "STATUS_ILLNESS";
    public const string POISON = "STATUS_POISON";
    public const string BLEEDING = "STATUS_BLEEDING";
    public const string HYPOTHERMIA = "STATUS_HYPOTHERMIA";
    public const string SUNBURN = "STATUS_SUNBURN";
    public const string SUNBLOCK = "STATUS_SUNBLOCK";
    public const string REPELLENT = "STATUS_REPELLENT";
    public const string BREATH = "STATUS_BREATH";
    public const string END_OBJECTIVES_COMPLETED = "STATUS_END_OBJECTIVES_COMPLETED";
		public const string MALNUTRITION = "STATUS_MALNUTRITION";
  }
}
