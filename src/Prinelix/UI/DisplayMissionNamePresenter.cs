/*
 * Shows a mission's name as a timed banner when a mission starts. It fades in over 2 s, holds for
 * 7 s and fades out over 2 s, then raises FadedOut and hides. In multiplayer, the banner is
 * skipped for a local player more than START_DISTANCE from the goal. Mission end cancels the
 * tweens and hides the view, and destruction drops all FadedOut subscribers.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
  public class DisplayMissionNamePresenter : MonoBehaviour
  {
    [SerializeField]
    private DisplayMissionNameViewAdapterBase _view;
    private const float START_DISTANCE = 100f;

    public event Action<IMissionDetailsProvider> FadedOut;

    protected virtual void OnFadedOut(IMissionDetailsProvider missionDetailsProvider)
    {
      // Copied to a local so a subscriber removed between the check and the call can't leave a
      // null delegate.
      Action<IMissionDetailsProvider> fadedOut = this.FadedOut;
      if (fadedOut == null)
        return;
      fadedOut(missionDetailsProvider);
    }

    private void Awake()
    {
      if (_view == null)
      {
        _view = NullDisplayMissionNameViewAdapter.Instance;
        UnityEngine.Debug.LogError("DisplayMissionNamePresenter::Awake:: No view component found!");
      }
    }

    private void OnDestroy()
    {
      FadedOut = null;
    }

    public void MissionListener_MissionStarted(IMissionDetailsProvider missionDetailsProvider)
    {
      // In multiplayer, only show the notification if you are near the mission
      if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
      {
        // Distance from the local player to the goal; for example, a player 150 units away exceeds
        // 100, so the method returns with no banner.
        if ((missionDetailsProvider.MissionGoal.Location - PlayerRegistry.LocalPlayer.transform.position).magnitude > START_DISTANCE)
          return;
      }

      this._view.MissionNameLabel.Text = missionDetailsProvider.MissionData.Name;
      // Starts transparent so the tween fades in from nothing rather than from the last alpha.
      this._view.MissionNameGroup.Alpha = 0f;
      this.FadeIn(missionDetailsProvider);
    }

    public void MissionListener_MissionEnded()
    {
      // Passing false skips the completion callbacks, so FadedOut is not raised for a banner cut
      // off by mission end.
      LeanTween.cancel(this.gameObject, false);
      this._view.Hide();
    }

    private void FadeIn(IMissionDetailsProvider missionDetailsProvider)
    {
      _view.Show();

      LeanTween.value(this.gameObject, Fade_Update, 0f, 1f, 2f).setOnComplete(() =>
      {
        this.FadeOut(missionDetailsProvider);
      });
    }

    private void FadeOut(IMissionDetailsProvider missionDetailsProvider)
    {
      // The 7 s delay is the hold time at full alpha before the fade back to 0.
      LeanTween.value(this.gameObject, Fade_Update, 1f, 0f, 2f).setDelay(7f).setOnComplete(() =>
      {
        this.OnFadedOut(missionDetailsProvider);
        this._view.Hide();
      });
    }


    private void Fade_Update(float value)
    {
      _view.MissionNameGroup.Alpha = value;
    }
  }
}
