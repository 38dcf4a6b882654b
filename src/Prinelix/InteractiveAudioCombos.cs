/*
 * Adds a second, type-specific sound to the default interaction sound. After the base class plays
 * its clip range, the first combo whose Type equals the event's OtherType supplies the clip array
 * that is played at the event position.
 */
using Prinelix.Crafting;
using Prinelix.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
namespace Prinelix
{
	public class InteractiveAudioCombos : InteractiveAudioHelper
	{
		[Header("COMBINATION AUDIO CLIP RANGES")]
		[FormerlySerializedAs("_comboClipsTemp")]
		[SerializeField]
		private List<AudioTypeCombo> _combinationClips;

		public override void PlayRange(IBase sender, IBaseActionEventData data)
		{
			base.PlayRange(sender, data);
			// The lambda receives data.OtherType as its second argument instead of capturing it.
			AudioTypeCombo audioTypeCombo = _combinationClips.FirstOrDefault_NonAlloc((AudioTypeCombo cmb, CraftingType typ) => cmb.Type == typ, data.OtherType);
			// When no combo matches, audioTypeCombo is null and null clips are passed to Play3D.
			AudioManager.GetAudioPlayer().Play3D(audioTypeCombo?.AudioClips, data.Position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
		}

		[Serializable]
		public class AudioTypeCombo
		{
			[SerializeField]
			private CraftingType _type;

			[SerializeField]
			private AudioClip[] _audioClips;

			public CraftingType Type => _type;

			public AudioClip[] AudioClips => _audioClips;
		}
	}
}
