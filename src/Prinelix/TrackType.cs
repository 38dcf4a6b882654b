/*
 * Audio track identifiers. None is 0, which is also the value of an unset TrackType field, and
 * each boss has an intro track alongside its main track.
 */
namespace Prinelix
{
	public enum TrackType
	{
		None,
		MainMenu,
		Pause_Menu,
		Intro,
		Cartographer,
		Ambience_First_Arrival,
		Ambience_Sunny_1,
		Ambience_Sunny_2,
		Ambience_Sailing_1,
		Ambience_Sailing_2,
		Ambience_Night,
		Ambience_Shark,
		Ambience_Life_Threatening,
		Ambience_Carrier,
		Ambience_Cockpit,
		Cockpit_TakeOff,
		Cockpit_Crash,
		Boss_Eel_Intro,
		Boss_Eel,
		Boss_Shark_Intro,
		Boss_Shark,
		Boss_Squid_Intro,
		Boss_Squid,
		Boss_Victory,
		Boss_Failed,
		Player_Death
	}
}
