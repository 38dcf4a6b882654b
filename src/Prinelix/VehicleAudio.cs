/*
 * Engine sound for any vehicle movement: operating plays a start clip, then a looping run clip
 * whose pitch and volume follow engine load. Releasing either lets the loop follow the load until
 * the engine stops, or stops it at once with a stop clip. Each sequence is an MEC coroutine whose
 * handle is kept so a new start cancels earlier ones, and OnDestroy kills them all and stops the
 * loop. A failed operate attempt plays the failure clip.
 */
using System.Collections.Generic;
using Renmelia;
using MEC;
using UnityEngine;

namespace Prinelix
{
  public class VehicleAudio<TMovement> : MonoBehaviour
    where TMovement : VehicleMovementBase
  {
    [SerializeField]
    [PREFAB_PROCESSOR_GetComponent]
    private TMovement _vehicleMovement = null;
    [SerializeField]
    private AudioClip _startAudioClip = null;
    [SerializeField]
    private AudioClip _stopAudioClip = null;
    [SerializeField]
    private AudioClip _runAudioClip = null;
    [SerializeField]
    private AudioClip _failedAudioClip = null;

    private IAudioPlayer _audioPlayer = null;
    private AudioActorHandle _runningAudioHandle;
    private CoroutineHandle _startSequence;
    private CoroutineHandle _stopSequence;
    private CoroutineHandle _runSequence;
    /// <summary>
    /// Eased load kept across frames of the stop sequence to smooth its pitch.
    /// </summary>
    private float _pitch = 0.0f;

    protected TMovement VehicleMovement
    {
      get => _vehicleMovement;
    }

    protected IAudioPlayer AudioPlayer
    {
      get => _audioPlayer;
    }


    protected virtual void Start()
    {
      // The handlers use the player fetched here, so they rely on Start having run.
      _audioPlayer = AudioManager.GetAudioPlayer();

      if (_vehicleMovement != null)
      {
        _vehicleMovement.Operated += VehicleMovement_Operated;
        _vehicleMovement.OperatingFailed += VehicleMovement_OperatingFailed;
        _vehicleMovement.Using += VehicleMovement_Using;
      }
    }

    protected virtual void OnDestroy()
    {
      Timing.KillCoroutines(_startSequence);
      Timing.KillCoroutines(_stopSequence);
      Timing.KillCoroutines(_runSequence);

      _audioPlayer?.Stop(_runningAudioHandle);

      if (_vehicleMovement != null)
      {
        _vehicleMovement.Operated -= VehicleMovement_Operated;
        _vehicleMovement.OperatingFailed -= VehicleMovement_OperatingFailed;
        _vehicleMovement.Using -= VehicleMovement_Using;
      }
    }

    protected virtual void VehicleMovement_Operated(bool active)
    {
      if (active)
      {
        StartVehicleAudio();
      }
      else
      {
        StopVehicleAudio();
      }
    }

    private void VehicleMovement_OperatingFailed()
    {
      _audioPlayer.Play3D(_failedAudioClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
    }

    protected virtual void VehicleMovement_Using()
    {
    }

    private void StartVehicleAudio()
    {
      // Cancelling all three first keeps a quick restart from overlapping an old start, run or
      // fade.
      Timing.KillCoroutines(_startSequence);
      Timing.KillCoroutines(_stopSequence);
      Timing.KillCoroutines(_runSequence);

      _startSequence = Timing.RunCoroutine(StartVehicle_Sequence());
    }
    protected void StopVehicleAudio()
    {
      Timing.KillCoroutines(_startSequence);
      Timing.KillCoroutines(_runSequence);

      // A still-running engine fades out through the stop sequence; otherwise the loop is cut and
      // the stop clip plays.
      if (_vehicleMovement.EngineIsRunning())
      {
        _stopSequence = Timing.RunCoroutine(StopVehicle_Sequence());
      }
      else
      {
        _audioPlayer.Stop(_runningAudioHandle);
        _runningAudioHandle = AudioActorHandle.Empty;
        _audioPlayer.Play3D(_stopAudioClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
      }
    }
    private IEnumerator<float> StartVehicle_Sequence()
    {
      var handle = _audioPlayer.Play3D(_startAudioClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
      // If the start clip did not play, the run loop starts at once instead of waiting its length.
      if (handle != AudioActorHandle.Empty)
      {
        yield return Timing.WaitForSeconds(_startAudioClip.length);
      }
      _runSequence = Timing.RunCoroutine(RunVehicle_Sequence());
    }
    private IEnumerator<float> RunVehicle_Sequence()
    {
      _runningAudioHandle = _audioPlayer.Play3D(_runAudioClip, transform, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Persistent);
      IAudioSource audioSource = _audioPlayer.GetAudioSource(_runningAudioHandle);

      // Targets pitch 1 + 0.3×|load| and volume 0.7 + |load| clamped to 1: load 0.2 aims at pitch
      // 1.06 and volume 0.9. The loop ends when the engine stops but leaves the clip playing for
      // the stop paths or OnDestroy to end.
      while (_vehicleMovement.EngineIsRunning())
      {
        float speed = Time.deltaTime * .7f;
        audioSource.Pitch = Mathf.Lerp(audioSource.Pitch, 1.0f + (Mathf.Abs(_vehicleMovement.GetEngineLoad()) * .3f), speed);
        audioSource.Volume = Mathf.Lerp(audioSource.Volume, Mathf.Clamp01(.7f + Mathf.Abs(_vehicleMovement.GetEngineLoad())), speed);
        yield return 0.0f;
      }
    }
    private IEnumerator<float> StopVehicle_Sequence()
    {
      IAudioSource audioSource = _audioPlayer.GetAudioSource(_runningAudioHandle);

      // While the engine keeps running, volume follows |load| directly and pitch eases toward it
      // through _pitch; once it stops, the loop clip is stopped.
      while (_vehicleMovement.EngineIsRunning())
      {
        _pitch = Mathf.Lerp(_pitch, Mathf.Abs(_vehicleMovement.GetEngineLoad()), Time.deltaTime * .4f);
        audioSource.Pitch = 1.0f + _pitch * .3f;
        audioSource.Volume = Mathf.Abs(_vehicleMovement.GetEngineLoad());
        yield return 0.0f;
      }

      _audioPlayer.Stop(_runningAudioHandle);
      _runningAudioHandle = AudioActorHandle.Empty;
    }
  } // class VehicleAudio<TVehicle>
} // namespace Prinelix
