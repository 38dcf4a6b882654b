/*
 * Drives a full-screen fade overlay through a FaderView by animating its canvas group alpha with
 * MEC coroutines that run on unscaled time. Each public FadeIn or FadeOut first calls ResetFade.
 * ResetFade kills both stored sequences, enables either the solid image or the custom texture
 * according to the mode, and sets the starting alpha; only after that does a new sequence start
 * and have its handle stored. FadeIn lowers alpha toward 0 and hides the view when it finishes,
 * while FadeOut raises alpha toward 1 and leaves the view shown. The _Async variants return
 * Timing.WaitUntilDone so that a calling MEC coroutine can yield on the fade.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

namespace Prinelix.UI
{
    public class Fader : Singleton<Fader>
    {
        #region Fields

        [SerializeField] private FaderView _view;

        /// <summary>
        /// The easing curve is read every frame by whichever sequence is running, so changing it
        /// mid-fade affects the rest of that fade; ResetEase restores this default.
        /// </summary>
        private EasingType _ease = EasingType.Cubic;
        /// <summary>
        /// Set true when a sequence starts and false when it ends or when ResetFade runs.
        /// </summary>
        private bool _isFading;
        /// <summary>
        /// Both handles are kept so that ResetFade can kill a running sequence before a new fade or
        /// a reset begins.
        /// </summary>
        private CoroutineHandle _fadeInSequence;
        private CoroutineHandle _fadeOutSequence;
        #endregion

        #region Properties

        public bool IsFading
        {
            get { return _isFading; }
        }

        public float CurrentValue
        {
            get { return _view.CanvasGroup.Alpha; }
        }

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            // Applies the default dark fade colour to the image at startup.
            ResetColor();
        }

        #endregion

        #region Public Methods

        public void SetCustomTexture(Texture2D texture)
        {
            _view.CustomTexture.Texture = texture;
        }

        public void SetFadeColor(Color color)
        {
            _view.Image.Color = color;
        }

        public void SetFadeEasing(EasingType ease)
        {
            _ease = ease;
        }

        public void ResetColor()
        {
            SetFadeColor(new Color(.11f, .13f, .15f));
        }

        public void ResetEase()
        {
            _ease = EasingType.Cubic;
        }

        public void ResetFade(FadeMode mode, FadeDirection fade)
        {
            // In starts the overlay fully opaque (alpha 1), and Out starts it transparent (alpha
            // 0).
            ResetFade(mode, fade == FadeDirection.In ? 1f : 0f);
        }

        public void ResetFade(FadeMode mode, float value)
        {
            // Both sequences are stopped so that two coroutines never write alpha together.
            // _isFading is cleared below because a killed sequence never reaches its own reset.
            Timing.KillCoroutines(_fadeInSequence);
            Timing.KillCoroutines(_fadeOutSequence);

            // The custom texture and the solid image are each active only in their own mode; any
            // other mode disables both.
            bool isCustomMode = mode == FadeMode.Custom;

            _view.CustomTexture.Enabled = isCustomMode;
            _view.CustomTexture.transform.gameObject.SetActive(isCustomMode);

            bool isSolidMode = mode == FadeMode.Solid;

            _view.Image.Enabled = isSolidMode;
            _view.Image.transform.gameObject.SetActive(isSolidMode);

            _view.CanvasGroup.Alpha = value;

            _isFading = false;
        }

        public float FadeIn_Async(float time, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            // Yield the returned value from an MEC coroutine to wait until this fade completes.
            return Timing.WaitUntilDone(FadeIn(time, mode, callback));
        }

        public CoroutineHandle FadeIn(float time, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            ResetFade(mode, 1f);
            _fadeInSequence = Timing.RunCoroutine(FadeIn_Sequence(time, callback));
            return _fadeInSequence;
        }

        public CoroutineHandle FadeIn(float time, float from, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            ResetFade(mode, from);
            _fadeInSequence = Timing.RunCoroutine(FadeIn_Sequence(time, callback));
            return _fadeInSequence;
        }

        private IEnumerator<float> FadeIn_Sequence(float time, Action callback = null)
        {
            _isFading = true;
            _view.Show();

            // A zero duration jumps straight to transparent, runs the callback and hides the view,
            // all in the same frame.
            if (time == 0f)
            {
                _view.CanvasGroup.Alpha = 0f;
                callback?.Invoke();
                _view.Hide();
                _isFading = false;
                yield break;
            }

            float from = _view.CanvasGroup.Alpha;
            // The rate makes the eased input grow from 0 to the starting alpha over the duration;
            // for example, from 0.8 and time 2 give a rate of 0.4, so the input is 0.4 at timer 1.
            float rate = from / time;

            float timer = 0f;

            while (timer < time)
            {
                // Unscaled delta keeps the fade advancing even when Time.timeScale is 0.
                timer += Time.unscaledDeltaTime;
                // Max holds alpha at 0 in case the last frame pushes the timer past the duration.
                float value = Mathf.Max(0f, from - Easing.EaseIn(timer * rate, _ease));
                _view.CanvasGroup.Alpha = value;
                yield return 0f;
            }
            // The callback runs before Hide, so it still sees the view active.
            callback?.Invoke();
            _view.Hide();
            _isFading = false;
        }

        public float FadeOut_Async(float time, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            return Timing.WaitUntilDone(FadeOut(time, mode, callback));
        }

        public float FadeOut_Async(float time, float from, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            return Timing.WaitUntilDone(FadeOut(time, from, mode, callback));
        }

        public CoroutineHandle FadeOut(float time, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            ResetFade(mode, 0f);
            _fadeOutSequence = Timing.RunCoroutine(FadeOut_Sequence(time, callback));
            return _fadeOutSequence;
        }

        public CoroutineHandle FadeOut(float time, float from, FadeMode mode = FadeMode.Solid, Action callback = null)
        {
            ResetFade(mode, from);
            _fadeOutSequence = Timing.RunCoroutine(FadeOut_Sequence(time, callback));
            return _fadeOutSequence;
        }

        private IEnumerator<float> FadeOut_Sequence(float time, Action callback = null)
        {
            _isFading = true;
            _view.Show();

            // A zero duration jumps straight to opaque and, unlike FadeIn, leaves the view shown.
            if (time == 0f)
            {
                _view.CanvasGroup.Alpha = 1f;
                callback?.Invoke();
                _isFading = false;
                yield break;
            }

            float from = _view.CanvasGroup.Alpha;
            // Clamp01(1 - from) is the distance left to full opacity; for example, from 0.25 and
            // time 3 give a rate of 0.25, so the input reaches 0.75 at timer 3.
            float rate = Mathf.Clamp01(1f - from) / time;

            float timer = 0f;

            while (timer < time)
            {
                timer += Time.unscaledDeltaTime;
                // Min caps alpha at 1 in case the final frame overshoots.
                float value = Mathf.Min(1f, from + Easing.EaseOut(timer * rate, _ease));
                _view.CanvasGroup.Alpha = value;
                yield return 0f;
            }
            callback?.Invoke();
            _isFading = false;
        }

        #endregion
    }
}
