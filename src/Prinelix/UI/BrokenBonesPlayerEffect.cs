/*
 * Plays a 3D sound matched to the player's gender at this object's position whenever the player's
 * statistics report the BROKEN_BONES effect. It subscribes to PlayerEffectApplied in Start and
 * unsubscribes in OnDestroy if the statistics still exist.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class BrokenBonesPlayerEffect : MonoBehaviour
  {
    #region Unity
    [SerializeField] private Player _player;
    [SerializeField] private AudioClip[] _clips;
    [SerializeField] private AudioClip[] _clipsFemale;

    private void Start()
    {
      // Subscribe events
      _player.Statistics.PlayerEffectApplied += PlayerStatistics_PlayerEffectApplied;
    }

    private void OnDestroy()
    {
      // Unsubscribe events
      if (_player.Statistics != null) _player.Statistics.PlayerEffectApplied -= PlayerStatistics_PlayerEffectApplied;
    }
    #endregion

    private void PlayerStatistics_PlayerEffectApplied(PlayerEffect effect)
    {
      // Effects are matched by exact name. Male players get _clips and every other gender gets
      // _clipsFemale.
      if (effect.Name == "BROKEN_BONES") AudioManager.GetAudioPlayer().Play3D(_player.Gender == Gender.Male ? _clips : _clipsFemale, transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Near, AudioPlayMode.Single);
    }
  }
}
