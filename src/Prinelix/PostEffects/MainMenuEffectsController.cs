/*
 * Fades a blur overlay in while the main menu is open and out when it closes. OnEnable looks up
 * the blur settings in the camera's profile and only then subscribes to the menu event. Show and
 * Hide tween the blur's Alpha between 0 and 1 over 0.15 seconds of unscaled time. Hide switches
 * the effect off once its fade completes.
 */
using Prinelix.Events;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;


namespace Prinelix.PostEffects
{
    public class MainMenuEffectsController : MonoBehaviour, IMenuEffectsController
    {
        [SerializeField] private Camera _camera;
        private BlurSettings _settings;

        private void OnEnable()
        {
            var profile = _camera.GetComponent<PrinelixPfxLayer>().Profile;

            if (profile == null || !profile.TryGetSettings<BlurSettings>(out _settings))
            {
                enabled = false;
                return;
            }


            EventManager.AddListener<MainMenuOpenedEvent>(EventManager_MainMenuOpened);
        }

        private void OnDisable()
        {
            EventManager.RemoveListener<MainMenuOpenedEvent>(EventManager_MainMenuOpened);
        }

        public void SetMaskTexture(Texture2D texture)
        {
            _settings.BlurMask.Override(texture);
        }

        public void Show()
        {
            _settings.enabled.Override(true);
            // Alpha is reset to 0 first, so the newly enabled effect starts fully faded.
            Fade_Callback(0);

            // Cancelling stops a running Hide, including its completion callback that would switch
            // the effect off again.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 0, 1, 0.15f).setOnUpdate(Fade_Callback).setIgnoreTimeScale(true);
        }

        public void Hide()
        {
            // Hide always starts from 1, so interrupting Show mid-fade jumps to full alpha before
            // fading out.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, 1, 0, 0.15f).setOnUpdate(Fade_Callback).setOnComplete(() =>
            {
                _settings.enabled.Override(false);
            }).setIgnoreTimeScale(true);
        }

        private void EventManager_MainMenuOpened(MainMenuOpenedEvent e)
        {
            if (e.Opened)
            {
                SetMaskTexture(Texture2D.whiteTexture);
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void Fade_Callback(float value)
        {
            _settings.Alpha.Override(value);
        }
    }
}
