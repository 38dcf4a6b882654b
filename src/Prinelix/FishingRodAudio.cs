/*
 * Plays a fishing rod's sounds by subscribing to the rod's events in Start and removing those
 * subscriptions in OnDestroy. Charge, line-snap, catch and escape events each play a one-shot
 * clip. Secondary use starts a MEC coroutine that plays two persistent sounds, reel and tension,
 * attached to this transform, and adjusts their pitch and volume every frame from the rod's state.
 * Stop ends that coroutine and both sounds, and runs on bobber reset and on destroy.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;
namespace Prinelix
{
	public class FishingRodAudio : MonoBehaviour
	{
		[PREFAB_PROCESSOR_GetComponent]
		[SerializeField]
		private Interacting_FISHINGROD _fishingRod;
		[SerializeField]
		private AudioClip _chargeClip;
		[SerializeField]
		private AudioClip _reelingInClip;
		[SerializeField]
		private AudioClip _reelingOutClip;
		[SerializeField]
		private AudioClip _tensionClip;
		[SerializeField]
		private AudioClip _lineSnappedClip;
		[SerializeField]
		private AudioClip _fishCaughtClip;
		[SerializeField]
		private AudioClip _fishEscapedClip;
		/// <summary>
		/// Assigned in Start only when a rod is present.
		/// </summary>
		private IAudioPlayer _audioPlayer;
		/// <summary>
		/// Handles of the two persistent sounds; Stop resets both to Empty after stopping them.
		/// </summary>
		private AudioActorHandle _reelAudioHandle;
		private AudioActorHandle _tensionAudioHandle;
		private CoroutineHandle _reelSequence;
		/// <summary>
		/// Target pitch that the reel sound eases toward each frame.
		/// </summary>
		private float _reelAudioPitch;
		private void Start()
		{
			// With no rod, nothing is subscribed and the audio player is not fetched.
			if ((Object)_fishingRod != (Object)null)
			{
				_audioPlayer = AudioManager.GetAudioPlayer();
				_fishingRod.Charged.AddListener(FishingRod_Charged);
				_fishingRod.UsedSecondary.AddListener(FishingRod_UsedSecondary);
				_fishingRod.LineSnapped += FishingRod_LineSnapped;
				_fishingRod.FishCaught += FishingRod_FishCaught;
				_fishingRod.FishEscaped += FishingRod_FishEscaped;
				_fishingRod.BobberReset += FishingRod_BobberReset;
			}
		}
		private void OnDestroy()
		{
			// Silences any running reel sequence before the events are unhooked.
			Stop();
			if ((Object)_fishingRod != (Object)null)
			{
				_fishingRod.Charged.RemoveListener(FishingRod_Charged);
				_fishingRod.UsedSecondary.RemoveListener(FishingRod_UsedSecondary);
				_fishingRod.LineSnapped -= FishingRod_LineSnapped;
				_fishingRod.FishCaught -= FishingRod_FishCaught;
				_fishingRod.FishEscaped -= FishingRod_FishEscaped;
				_fishingRod.BobberReset -= FishingRod_BobberReset;
			}
		}
		private void FishingRod_Charged(IBase sender, IBaseActionEventData data)
		{
			_audioPlayer.Play3D(_chargeClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Single);
		}
		private void FishingRod_UsedSecondary(IBase sender, IBaseActionEventData data)
		{
			// The handle is kept so that Stop can kill this coroutine.
			_reelSequence = Timing.RunCoroutine(Reel_Sequence());
		}
		private void FishingRod_LineSnapped()
		{
			_audioPlayer.Play3D(_lineSnappedClip, base.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Single);
		}
		private void FishingRod_FishCaught()
		{
			_audioPlayer.Play2D(_fishCaughtClip, AudioMixerChannel.FX, AudioPlayMode.Single);
		}
		private void FishingRod_FishEscaped()
		{
			_audioPlayer.Play2D(_fishEscapedClip, AudioMixerChannel.FX, AudioPlayMode.Single);
		}
		private void FishingRod_BobberReset()
		{
			Stop();
		}
		/// <summary>
		/// Kills the coroutine before stopping its sounds, so the loop cannot touch the released
		/// sources afterwards.
		/// </summary>
		private void Stop()
		{
			Timing.KillCoroutines(_reelSequence);
			_audioPlayer.Stop(_reelAudioHandle);
			_reelAudioHandle = AudioActorHandle.Empty;
			_audioPlayer.Stop(_tensionAudioHandle);
			_tensionAudioHandle = AudioActorHandle.Empty;
		}
		private IEnumerator<float> Reel_Sequence()
		{
			_reelAudioHandle = _audioPlayer.Play3D(_reelingOutClip, base.transform, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
			_tensionAudioHandle = _audioPlayer.Play3D(_tensionClip, base.transform, AudioMixerChannel.FX, AudioRollOffDistance.VeryNear, AudioPlayMode.Persistent);
			IAudioSource reelAudioSource = _audioPlayer.GetAudioSource(_reelAudioHandle);
			IAudioSource tensionAudioSource = _audioPlayer.GetAudioSource(_tensionAudioHandle);
			// The tension sound starts silent and only becomes audible once HasFish is true.
			tensionAudioSource.Volume = 0f;
			// While casting, the reel pitch eases toward 1.5 at a rate of deltaTime*30.
			while (_fishingRod.Casting)
			{
				_reelAudioPitch = 1.5f;
				reelAudioSource.Pitch = Mathf.Lerp(reelAudioSource.Pitch, _reelAudioPitch, Time.deltaTime * 30f);
				yield return 0f;
			}
			// This loop never exits by itself and ends only when Stop kills the coroutine.
			while (true)
			{
				_reelAudioPitch = 1f;
				if (_fishingRod.ReelingIn)
				{
					if (!_fishingRod.FishPulling)
					{
						// Without a pulling fish, tension changes the pitch only above 0.7, so a
						// tension of 0.8 gives a target of 0.2. A pulling fish always sets the
						// target to 1 - tension.
						if (_fishingRod.LineTension > 0.7f)
						{
							_reelAudioPitch = 1f - _fishingRod.LineTension;
						}
					}
					else
					{
						_reelAudioPitch = 1f - _fishingRod.LineTension;
					}
				}
				else if (_fishingRod.ReelingOut)
				{
					// The bobber speed is halved and clamped to the range 0.3 to 1, so a speed of
					// 4 gives 1 and a speed of 0.4 gives 0.3.
					_reelAudioPitch = Mathf.Clamp(_fishingRod.BobberMovingSpeed * 0.5f, 0.3f, 1f);
				}
				else
				{
					_reelAudioPitch = 0.3f;
				}
				// At 60 fps the factor is about 0.25, so each frame closes roughly a quarter of
				// the gap to the target.
				reelAudioSource.Pitch = Mathf.Lerp(reelAudioSource.Pitch, _reelAudioPitch, Time.deltaTime * 15f);
				reelAudioSource.Volume = ((_fishingRod.ReelingIn || _fishingRod.ReelingOut) ? 1f : 0f);
				// With a fish hooked, the tension volume equals LineTension directly.
				tensionAudioSource.Volume = (_fishingRod.HasFish ? _fishingRod.LineTension : 0f);
				yield return 0f;
			}
		}
	}
}
