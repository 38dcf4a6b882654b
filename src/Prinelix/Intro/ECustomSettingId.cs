// The ids of the per-player custom settings of a game (GameSettings.GetGenderById).
namespace Prinelix.Intro
{
	/// <summary>
	/// The player model of the first and of the second local player.
	/// </summary>
	public static class ECustomSettingId
	{
		public const int PlayerModelSex = 0;
		public const int Player2ModelSex = 1;
	}
}
