/*
 * Reacts to the player's Pooped event by making the player crouch and playing a 3D sound. This
 * runs in one MEC coroutine stored in _sequence, and subscriptions last from Start to OnDestroy.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
  public class PoopPlayerEffect : MonoBehaviour
  {
    #region Unity
    [SerializeField] private Player _player;
    [SerializeField] private AudioClip[] _clips;
    [SerializeField] private GameObject _poopPrefab;

    private CoroutineHandle _sequence;

    private void Start()
    {
      // Subscribe events
      _player.Statistics.Pooped += PlayerStatistics_Pooped;
    }

    private void OnDestroy()
    {
      // Unsubscribe events
      if (_player.Statistics != null) _player.Statistics.Pooped -= PlayerStatistics_Pooped;
    }
    #endregion

    private void PlayerStatistics_Pooped(float poopTime)
    {
      // Killing the previous handle first means a new event restarts the sequence instead of
      // running a second one.
      Timing.KillCoroutines(_sequence);
      _sequence = Timing.RunCoroutine(Poop_Sequence(poopTime));
    }

    private IEnumerator<float> Poop_Sequence(float poopTime)
    {
      _player.Movement.crouched = true;
      // Unlike the other effects, the same clip set is used for every gender.
      AudioManager.GetAudioPlayer().Play3D(_clips, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
      yield return Timing.WaitForSeconds(poopTime);
    }
  }
}
