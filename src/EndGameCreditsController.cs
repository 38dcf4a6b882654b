/*
 * Shows the end-game credits with an instant fade-in and the main-menu track. When the view raises
 * Finished, it fades out over 3, then hides the view, stops the track and asks any
 * MainMenuPresenter to quit to the menu.
 */
using System;
using Prinelix;
using Prinelix.Events;
using Prinelix.UI;
using UnityEngine;
using Random = System.Random;

public class EndGameCreditsController : MonoBehaviour
{
    [SerializeField] private EndGameCreditsView _view;

    private void Awake()
    {
        // Subscribed here and removed in OnDestroy so that a destroyed controller gets no
        // callbacks.
        _view.Finished += View_Finished;
    }

    private void OnDestroy()
    {
        _view.Finished -= View_Finished;
    }

    public void Show()
    {
        Prinelix.Singleton<Fader>.Instance.FadeIn(0);
        PlayTrackInstantly(TrackType.MainMenu);
        _view.Show();
    }

    private void View_Finished()
    {
        Prinelix.Singleton<Fader>.Instance.FadeOut(3, FadeMode.Solid, () =>
        {
            _view.Hide();
            StopTrack(TrackType.MainMenu);
            // If the scene has no MainMenuPresenter, the return to the menu is skipped.
            FindObjectOfType<MainMenuPresenter>()?.QuitToMenu(3);
        });
    }


    public void PlayTrackInstantly(TrackType track)
    {
        EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Play_Instantly));
    }

    public void StopTrack(TrackType track)
    {
        EventManager.RaiseEvent(new TrackEvent(track, TrackEventType.Stop));
    }
}
