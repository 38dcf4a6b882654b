/*
 * Reacts to the player's Vomited event with a sound matched to the player's gender and a particle
 * effect that runs for vomitTime seconds. Both happen in one MEC coroutine stored in _sequence.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
  public class VomitPlayerEffect : MonoBehaviour
  {
    #region Unity
    [SerializeField] private ParticleSystem _view;
    [SerializeField] private Player _player;
    [SerializeField] private AudioClip[] _clips;
    [SerializeField] private AudioClip[] _clipsFemale;

    private CoroutineHandle _sequence;

    private void Start()
    {
      // Subscribe events
      _player.Statistics.Vomited += PlayerStatistics_Vomited;

      // The particle system is moved under the camera rig at zero offset so it plays at the
      // camera.
      _view.transform.parent = _player.Character.CameraRigTransform;
      _view.transform.localPosition = Vector3.zero;
    }

    private void OnDestroy()
    {
      // Unsubscribe events
      if (_player.Statistics != null) _player.Statistics.Vomited -= PlayerStatistics_Vomited;
    }
    #endregion

    private void PlayerStatistics_Vomited(float vomitTime)
    {
      // Killing the running sequence restarts it. The killed sequence never reaches its Stop, and
      // the new one restarts the particles from time 0.
      Timing.KillCoroutines(_sequence);
      _sequence = Timing.RunCoroutine(Vomit_Sequence(vomitTime));
    }

    private IEnumerator<float> Vomit_Sequence(float vomitTime)
    {
      AudioManager.GetAudioPlayer().Play3D(_player.Gender == Gender.Male ? _clips : _clipsFemale, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
      _view.time = 0f;
      _view.Play(true);

      yield return Timing.WaitForSeconds(vomitTime);

      _view.Stop();
    }
  }
}
