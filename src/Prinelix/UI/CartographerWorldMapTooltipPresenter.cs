/*
 * Shows a delayed, fading tooltip for a world map slot, and removes itself when a scene other than
 * the main menu loads. Initialize must supply the view before Show or Hide is called, because both
 * use it directly. Show fills the labels at once but keeps the view transparent while a 0.7 second
 * tween runs as a plain delay. When that delay completes, the view is revealed and faded in over
 * 0.2 seconds. Hide cancels any pending tween, so a quick hover-out never lets the delayed reveal
 * fire, and fades from the current alpha to zero before hiding the view.
 */
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using Prinelix.UI.MapEditor;
using System;
using UnityEngine.SceneManagement;
using Prinelix.Language;
using Prinelix.Intro;
using System.Linq;

namespace Prinelix.UI
{
    public class CartographerWorldMapTooltipPresenter : MonoBehaviour
    {
        private ICartographerWorldMapTooltipViewAdapter _view;

        private void Start()
        {
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;
        }

        public void Initialize(ICartographerWorldMapTooltipViewAdapter view)
        {
            _view = view;
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
        }

        /// <summary>
        /// Loading any scene other than the main menu build index destroys this object, so the
        /// tooltip lives only within the main menu.
        /// </summary>
        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.buildIndex != (int)SceneIndex.MainMenu)
            {
                PrinelixTeam.Destroy(gameObject);
            }
        }

        public void Show(IWorldMapSlot mapsSlot, PointerEventData eventData)
        {
            Show(mapsSlot, eventData.pointerCurrentRaycast.screenPosition);
        }

        public void Show(IWorldMapSlot mapSlot, Vector3 screenPosition)
        {
            _view.SetPosition(screenPosition);
            _view.NameLabel.Text = mapSlot.Map.EditorData.Name;
            _view.AuthorLabel.Text = mapSlot.Map.EditorData.Author;
            // F1 formats with exactly one decimal place, so a version of 2 reads "2.0".
            _view.VersionNumberLabel.Text = mapSlot.Map.EditorData.VersionNumber.ToString("F1");
            _view.SetSource(mapSlot.Map.EditorData.Source);
            _view.SetState(mapSlot.Map.EditorData.State);
            // When the map id contains the marker checked here, the description is treated as a
            // localization key; otherwise it is shown as written.
            _view.DescriptionLabel.Text = mapSlot.Map.EditorData.Id.Contains("INTERNAL_PROCEDURAL") ? Localization.GetLanguageHandler().Localize(mapSlot.Map.EditorData.Description) : mapSlot.Map.EditorData.Description;

            LeanTween.cancel(gameObject);
            _view.CanvasGroup.Alpha = 0;
            // This tween has no update callback, so it only delays ShowTooltip. setIgnoreTimeScale
            // keeps it running while game time is paused or scaled.
            LeanTween.value(gameObject, 0f, 1f, 0.7f).setOnComplete(ShowTooltip).setIgnoreTimeScale(true);
        }

        public void Hide()
        {
            LeanTween.cancel(gameObject);
            // The fade starts from the current alpha, so hiding halfway through a fade-in
            // continues smoothly down to zero. The view is hidden only after the fade finishes.
            LeanTween.value(gameObject, Fade_OnUpdate, _view.CanvasGroup.Alpha, 0f, 0.2f).setOnComplete(Fade_OnComplete).setIgnoreTimeScale(true);
        }

        private void ShowTooltip()
        {
            _view.Show();

            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, Fade_OnUpdate, 0f, 1f, 0.2f).setIgnoreTimeScale(true);
        }

        private void Fade_OnUpdate(float value)
        {
            _view.CanvasGroup.Alpha = value;
        }

        private void Fade_OnComplete()
        {
            _view.Hide();
        }
    }
}
