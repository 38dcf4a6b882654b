/*
 * Plays a voice sound at this object's position each time the player's statistics raise Damaged.
 * It subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;

namespace Prinelix.UI
{
  public class DamagePlayerEffect : MonoBehaviour
  {
    #region Unity
    [SerializeField] private Player _player;
    [SerializeField] private AudioClip[] _aboveWaterClips;
    [SerializeField] private AudioClip[] _underWaterClips;
    [SerializeField] private AudioClip[] _aboveWaterClipsFemale;
    [SerializeField] private AudioClip[] _underWaterClipsFemale;

    private void Start()
    {
      // Subscribe events
      _player.Statistics.Damaged += PlayerStatistics_Damaged;
    }

    private void OnDestroy()
    {
      // Unsubscribe events
      if (_player.Statistics != null) _player.Statistics.Damaged -= PlayerStatistics_Damaged;
    }
    #endregion

    private void PlayerStatistics_Damaged()
    {
      // Chooses one of four clip sets, first by underwater or above water, then by male or not.
      // For example, a female player hit underwater gets _underWaterClipsFemale.
      var clips = _player.Movement.IsUnderwater ? _player.Gender == Gender.Male ? _underWaterClips : _underWaterClipsFemale
                  : _player.Gender == Gender.Male ? _aboveWaterClips : _aboveWaterClipsFemale;

      // Uses the Voice mixer channel, while the other player effects use FX.
      AudioManager.GetAudioPlayer().Play3D(clips, transform.position, AudioMixerChannel.Voice, AudioRollOffDistance.Near, AudioPlayMode.Single);
    }
  }
}
