/*
 * Serializable entry pairing a track type with its clip; looping is on unless turned off.
 */
using System;
using UnityEngine;
namespace Prinelix
{
	[Serializable]
	public class Track
	{
		public TrackType Type;

		public AudioClip Clip;

		public bool Loop = true;
	}
}
