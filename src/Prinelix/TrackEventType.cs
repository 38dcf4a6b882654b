/*
 * Playback commands for a track: Play, Play_Instantly or Stop.
 */
using UnityEngine.Audio;
using UnityEngine;

namespace Prinelix
{
	public enum TrackEventType
	{
		Play,
		Play_Instantly,
		Stop
	}
}
