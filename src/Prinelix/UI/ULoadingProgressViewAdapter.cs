/*
 * Shows a busy indicator during loading. Show activates the container and starts a per-frame
 * coroutine that keeps rotating the ticker image; Hide and OnDestroy kill that coroutine. The
 * progress argument to UpdateProgress is not read, so the image spins at a fixed rate.
 */
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class LoadingProgressViewBase : ViewAdapterBase, ILoadingProgressView
    {
        public abstract void UpdateProgress(float progress);
    }

    public class ULoadingProgressViewAdapter : LoadingProgressViewBase
    {
        #region Inspector

        [SerializeField] private GameObject _container = null;
        [SerializeField] private UImageViewAdapter _tickerImage = null;

        #endregion Inspector

        #region Unity
        private void Awake()
        {
            // Matches the base Visible state to the container's initial active state.
            Visible = _container.activeSelf;
        }

        private void OnDestroy()
        {
            MEC.Timing.KillCoroutines(_updateProgressSequence);
        }
     
        #endregion Unity

        #region LoadingProgressViewBase

        public override void Show()
        {
            _container.SetActive(true);
            base.Show();

            _updateProgressSequence = MEC.Timing.RunCoroutine(Show_Sequence());
        }

        public override void Hide()
        {
            _container.SetActive(false);
            base.Hide();

            MEC.Timing.KillCoroutines(_updateProgressSequence);
        }

        private MEC.CoroutineHandle _updateProgressSequence;
        private System.Collections.Generic.IEnumerator<float> Show_Sequence()
        {
            while (Visible)
            {
                UpdateProgress(0);
                yield return 0;
            }
        }

        public override void UpdateProgress(float progress)
        {
            Vector3 eulerAngles = _tickerImage.transform.localEulerAngles;
            // Uses unscaled time, so the ticker keeps turning when Time.timeScale is zero. It
            // turns 100 degrees clockwise per second.
            eulerAngles.z -= 100 * Time.unscaledDeltaTime;

            if (eulerAngles.z > 360)
            {
                eulerAngles.z = 0;
            }

            _tickerImage.transform.localEulerAngles = eulerAngles;
        }

        #endregion LoadingProgressViewBase
    }
}
