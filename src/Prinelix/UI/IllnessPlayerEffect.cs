/*
 * Plays coughing sounds at random intervals while the player has the ILLNESS effect. Applying the
 * effect starts one looping MEC coroutine stored in _sequence, and removing it kills that
 * coroutine. The event subscriptions last from Start to OnDestroy.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
  public class IllnessPlayerEffect : MonoBehaviour
  {
    #region Unity
    [SerializeField] private Player _player;
    [SerializeField] private AudioClip[] _coughingClips;
    [SerializeField] private AudioClip[] _coughingClipsFemale;

    private CoroutineHandle _sequence;

    private void Start()
    {
      // Subscribe events
      _player.Statistics.PlayerEffectApplied += PlayerStatistics_PlayerEffectApplied;
      _player.Statistics.PlayerEffectRemoved += PlayerStatistics_PlayerEffectRemoved;
    }

    private void OnDestroy()
    {
      // Unsubscribe events
      if (_player.Statistics != null)
      {
        _player.Statistics.PlayerEffectApplied -= PlayerStatistics_PlayerEffectApplied;
        _player.Statistics.PlayerEffectRemoved -= PlayerStatistics_PlayerEffectRemoved;
      }
    }
    #endregion

    private void PlayerStatistics_PlayerEffectApplied(PlayerEffect effect)
    {
      if (effect.Name != "ILLNESS") return;

      // The old handle is killed first so a reapplied illness does not run two cough loops at
      // once.
      Timing.KillCoroutines(_sequence);
      _sequence = Timing.RunCoroutine(Illness_Sequence());
    }

    private void PlayerStatistics_PlayerEffectRemoved(PlayerEffect effect)
    {
      if (effect.Name != "ILLNESS") return;

      Timing.KillCoroutines(_sequence);
    }

    private IEnumerator<float> Illness_Sequence()
    {
      // With both timers at 0, the first cough plays on the first frame.
      var coughTimer = 0f;
      var lastCough = 0f;
      while (true)
      {
        lastCough += Time.deltaTime;
        // The timer keeps counting underwater, so a cough that came due plays on the first frame
        // back above water.
        if (lastCough >= coughTimer && !_player.Movement.IsUnderwater)
        {
          AudioManager.GetAudioPlayer().Play3D(_player.Gender == Gender.Male ? _coughingClips : _coughingClipsFemale, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
          lastCough = 0f;
          // The integer overload of Random.Range excludes its maximum, so the next cough comes
          // after 60 to 299 seconds.
          coughTimer = UnityEngine.Random.Range(1 * 60, 5 * 60);
        }

        yield return 0f;
      }
    }
  }
}
