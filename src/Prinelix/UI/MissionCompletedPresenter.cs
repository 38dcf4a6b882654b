/*
 * Shows the mission-completed screen. A completion event starts an MEC coroutine that calls Show,
 * which pauses time, limits input to the local player, clears the player UI, rebuilds the continue
 * prompt and one element per reward, and then shows the view. While the view is visible, any
 * button press from the local player calls Hide. Hide restores time scale 1 and the input maps,
 * refreshes the player UI, raises unfreeze events for notifications and player effects, and hides
 * the view.
 */
using System.Collections.Generic;
using UnityEngine;
using static Prinelix.Player;
using Prinelix.Events;
using Prinelix.Language;

namespace Prinelix.UI
{
  public class MissionCompletedPresenter : MonoBehaviour
  {
    [SerializeField]
    private MissionCompletedViewAdapterBase _view;

    private void Awake()
    {
      // Falls back to the null adapter so later calls need no null checks; the error log still
      // flags the missing reference.
      if (_view == null)
      {
        _view = NullMissionCompletedViewAdapter.Instance;
        UnityEngine.Debug.LogError("MissionCompletedPresenter::Awake:: No view component!");
      }
    }

    private IEnumerator<float> Show_Sequence(IMissionDetailsProvider missionDetailsProvider)
    {
      float timer = 0f;
      while (timer < 0f)
      {
        timer += UnityEngine.Time.deltaTime;
        yield return 0f;
      }
      Show(missionDetailsProvider);
    }

    private void Show(IMissionDetailsProvider missionDetailsProvider)
    {
      // Pause game
      UnityEngine.Time.timeScale = 0f;

      // Get player action cancel
      RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, false);
      // All players' maps are disabled first, then the local player's are enabled with argument
      // 16; Hide applies the reverse pair.
      RewiredUtilities.SetAndCacheMapsEnabled(PlayerRegistry.LocalPlayer.Input, true, 16);

      // Clear here pairs with Refresh in Hide.
      PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Clear);

      // Create action label
      this.CreateActionLabels();

      // Reward elements
      this.CreateRewardElements(missionDetailsProvider.MissionData.RewardProvider);

      _view.Show();
    }

    public void Hide()
    {
      // Resume game
      UnityEngine.Time.timeScale = 1f;

      // Unlock action cancel
      RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players, true);
      RewiredUtilities.SetAndCacheMapsEnabled(PlayerRegistry.LocalPlayer.Input, false, 16);

      PlayerRegistry.LocalPlayer.PlayerUI.Refresh(RefreshUIMode.Refresh);

      // Hide releases the notification and player-effect freezes, although Show raises no freeze
      // of its own.
      EventManager.RaiseEvent(new FreezeNotificationsEvent(false));
      EventManager.RaiseEvent(new FreezePlayerEffectsEvent(false));

      _view.Hide();
    }

    private void CreateActionLabels()
    {
      // Old labels are destroyed before the new one is created, so repeated completions don't
      // stack prompts.
      _view.DestroyActionLabels();
      this.CreateActionLabel();
    }

    private Prinelix.UI.ActionHudElementViewAdapterBase CreateActionLabel()
    {
      var language = Prinelix.Language.Localization.GetLanguageHandler();
      // Four terms are combined into one localized sentence, which then goes through the platform
      // handler's SubstituteControllerGlyphs.
      var pressText = language.Localize("PLAYER_ACTION_SENTENCE", "PLAYER_ACTION_PRESS", "PLAYER_ACTION_PREPOSITION", "PLAYER_ACTION_CONTINUE");
      pressText = PlatformLocalization.GetHandler().SubstituteControllerGlyphs(pressText, 0, 30);

      var view = _view.CreateActionLabel();
      view.PressLabel.Text = pressText;
      return view;
    }

    private void CreateRewardElements(IMissionRewardProvider missionRewardProvider)
    {
      _view.DestroyRewardElements();
      // Creates one element per reward; an empty reward list leaves the container empty after
      // clearing.
      foreach (var rewardData in missionRewardProvider.GetRewards())
      {
        var rewardElement = _view.CreateRewardElement();
        rewardElement.Initialize(rewardData);
      }
    }

    private void Update()
    {
      // Update still runs while timeScale is 0, which is what lets a button press close the paused
      // screen.
      if (!_view.Visible)
        return;

      if (PlayerRegistry.LocalPlayer.Input.GetAnyButtonDown())
        this.AcceptButton_Click(null);
    }

    
    public void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionDetailsProvider)
    {
      MEC.Timing.RunCoroutine(this.Show_Sequence(missionDetailsProvider));
    }

    private void AcceptButton_Click(object sender)
    {
      Hide();
    }
  }
}
