/*
 * Drives the in-game mission HUD. Once level loading finishes, it subscribes to the mission
 * broadcaster and to the mission-name banner's FadedOut event, and OnDestroy removes the same
 * handlers. A mission start fills the name label, sets the completion slider to 1, spawns an
 * indicator and starts a per-frame MEC coroutine that keeps the indicator's direction on the goal
 * location. Entering the mission area shows the HUD panel and hides the indicator; leaving does
 * the reverse. Each completion update moves the slider and pulses its fill red, and mission end
 * stops the coroutine, unhooks the goal and hides both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using Prinelix.Events;

namespace Prinelix.UI
{
  public class ActiveMissionHudPresenter : ControllerBase
  {
    /// <summary>
    /// Assigned through SetView, or replaced in Start by the null adapter, so the event handlers,
    /// which are only subscribed after that check, can use it without null checks.
    /// </summary>
    private ActiveMissionHudViewAdapterBase _view;

    [SerializeField]
    private IndicatorPresenter _indicatorPresenter;
    [SerializeField]
    private IndicatorElementBase _indicatorPrefab;

    /// <summary>
    /// Set on mission start; read by the completion handler, the indicator coroutine and Finish.
    /// </summary>
    private IMissionDetailsProvider _missionDetailsProvider;
    /// <summary>
    /// Instantiated from the prefab on each mission start and reused by ShowIndicator and
    /// HideIndicator.
    /// </summary>
    private IndicatorElementBase _indicator;

    /// <summary>
    /// Handle of the indicator-tracking coroutine, kept so Finish can kill it.
    /// </summary>
    private CoroutineHandle _indicatorSequence;

    private IEnumerator Start()
    {
      // Waits one frame at a time until the level has loaded before touching the view or the
      // broadcaster.
      while (LevelLoader.IsLoading())
        yield return null;

      if (_view == null)
      {
        _view = NullActiveMissionHudViewAdapter.Instance;
        UnityEngine.Debug.LogError("ActiveMissionHudPresenter:: No view component found!");
      }

      var missionEventBroadcaster = MissionEventBroadcasterRelay.GetMissionEventListener();
      missionEventBroadcaster.MissionStarted.AddListener(MissionListener_MissionStarted);
      missionEventBroadcaster.MissionEnded.AddListener(MissionListener_MissionEnded);
      missionEventBroadcaster.EnteredMissionProximity.AddListener(MissionListener_EnteredMissionProximity);
      missionEventBroadcaster.LeftMissionProximity.AddListener(MissionListener_LeftMissionProximity);

      var displayMissionNamePresenter = GameUI.GetUIComponent<DisplayMissionNamePresenter>();
      if (displayMissionNamePresenter != null)
      {
        displayMissionNamePresenter.FadedOut += DisplayMissionNamePresenter_FadedOut;
      }
    }

    private void OnDestroy()
    {
      var missionEventBroadcaster = MissionEventBroadcasterRelay.GetMissionEventListener();
      missionEventBroadcaster.MissionStarted.RemoveListener(MissionListener_MissionStarted);
      missionEventBroadcaster.MissionEnded.RemoveListener(MissionListener_MissionEnded);
      missionEventBroadcaster.EnteredMissionProximity.RemoveListener(MissionListener_EnteredMissionProximity);
      missionEventBroadcaster.LeftMissionProximity.RemoveListener(MissionListener_LeftMissionProximity);

      var displayMissionNamePresenter = GameUI.GetUIComponent<DisplayMissionNamePresenter>();
      if (displayMissionNamePresenter != null)
      {
        displayMissionNamePresenter.FadedOut -= DisplayMissionNamePresenter_FadedOut;
      }
    }

    public override void SetView(ViewAdapterBase view)
    {
      _view = view as ActiveMissionHudViewAdapterBase;
      if (_view == null)
      {
        _view = NullActiveMissionHudViewAdapter.Instance;
        UnityEngine.Debug.LogError("ActiveMissionHudPresenter:: No view component found!");
      }
    }

    public void MissionListener_MissionStarted(IMissionDetailsProvider missionDetailsProvider)
    {
      _missionDetailsProvider = missionDetailsProvider;
      _missionDetailsProvider.MissionGoal.UpdateCompletion += MissionGoal_UpdatedCompletion;

      _view.MissionNameLabel.Text = _missionDetailsProvider.MissionData.Name;
      _view.CompletionSlider.Value = 1f;

      // A new indicator object is made on each mission start; it only joins the indicator
      // presenter when ShowIndicator runs.
      _indicator = UnityEngine.Object.Instantiate(_indicatorPrefab);
      _indicator.Initialize(new IndicatorDataBase(_missionDetailsProvider.MissionGoal.Location));

      _indicatorSequence = MEC.Timing.RunCoroutine(this.UpdateIndicator_Sequence());
    }

    public void MissionListener_MissionEnded()
    {
      this.Finish();
    }

    public void MissionListener_EnteredMissionProximity()
    {
      this.Show();
      this.HideIndicator();
    }

    public void MissionListener_LeftMissionProximity()
    {
      this.Hide();
      this.ShowIndicator();
    }

    /// <summary>
    /// The mission-name banner finishing its fade-out is the cue to show the goal indicator.
    /// </summary>
    public void DisplayMissionNamePresenter_FadedOut(IMissionDetailsProvider missionDetailsProvider)
    {
      this.ShowIndicator();
    }

    private void MissionGoal_UpdatedCompletion()
    {
      // The slider starts at 1 on mission start and is then set to whatever the goal reports on
      // each update, followed by a flash of the fill.
      _view.CompletionSlider.Value = _missionDetailsProvider.MissionGoal.GetCompletionPercent();
      this.Flash();
    }

    private void Show()
    {
      _view.Show();
    }

    private void Hide()
    {
      _view.Hide();
    }

    private void ShowIndicator()
    {
      _indicatorPresenter.AddIndicator(_indicator);
      _indicator.gameObject.SetActive(true);
    }

    private void HideIndicator()
    {
      _indicatorPresenter.RemoveIndicator(_indicator);
      _indicator.gameObject.SetActive(false); // For good measure
    }

    private void Finish()
    {
      // Stopped first so the coroutine no longer writes into the indicator being hidden.
      MEC.Timing.KillCoroutines(_indicatorSequence);

      // Finish can run on a mission end with no recorded start, so the unsubscribe is guarded.
      if (_missionDetailsProvider != null)
      {
        _missionDetailsProvider.MissionGoal.UpdateCompletion -= MissionGoal_UpdatedCompletion;
      }

      this.HideIndicator();
      this.Hide();
    }

    private IEnumerator<float> UpdateIndicator_Sequence()
    {
      // Loops while the goal exists, copying its location into the indicator data; yield return 0f
      // waits one frame in MEC.
      while (_missionDetailsProvider.MissionGoal != null)
      {

        _indicator.Data.Direction = _missionDetailsProvider.MissionGoal.Location;
        yield return 0f;
      }
    }


    private void Flash()
    {
      // Cancels running tweens on this object so a new flash restarts from white instead of
      // overlapping the previous one.
      LeanTween.cancel(this.gameObject);

      // Ramps 0 to 1 in 0.15 s, then back to 0 in another 0.15 s, so one flash takes 0.3 s.
      LeanTween.value(this.gameObject, this.Flash_Callback, 0f, 1f, 0.15f).setOnComplete(() =>
      {
        LeanTween.value(this.gameObject, this.Flash_Callback, 1f, 0f, 0.15f);
      });
    }


    private void Flash_Callback(float value)
    {
      // A value of 0 gives white, 1 gives red, and 0.5 a colour halfway between them.
      _view.CompletionSliderFill.Color = UnityEngine.Color.Lerp(UnityEngine.Color.white, UnityEngine.Color.red, value);
    }
  }
}
