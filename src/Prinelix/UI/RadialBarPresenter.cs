/*
 * Shows a radial bar with an icon for the attribute of the object the player's raycaster points
 * at, and keeps the fill following that value every frame. Entering an object filters it, resets
 * the view and restarts a MEC coroutine that reads the shared _displayable field. Leaving kills
 * the coroutine and fades the bar out over 0.2 seconds before hiding it. Using an object re-runs
 * the enter logic only when no coroutine is running. Suspend hides the bar and blocks new shows.
 */
using UnityEngine;
using Prinelix.Crafting;
using MEC;
using Prinelix.Utilities;

namespace Prinelix.UI
{
    public class RadialBarPresenter : ControllerBase, INeedPlayerComponent, IRefresh
    {
        [SerializeField] private RadialBarViewAdapterBase _view = null;

        private IPlayer _player = null;
        private Raycaster _raycaster = null;
        private User _user = null;
        private IHaveAttribute _displayable = null;
        private bool _suspended = false;

        /// <summary>
        /// Handle of the running Show_Sequence. It is kept so that a new target, or leaving, can
        /// kill the sequence before another one starts.
        /// </summary>
        private MEC.CoroutineHandle _showSequence;

        IPlayer INeedPlayerComponent.Player { get { return _player; } }

        private void Start()
        {
            if (_view == null)
            {
                Debug.LogError(GetType().Name + ":: No view component found!");
                _view = NullRadialBarViewAdapter.Instance;
                return;
            }
        }

        public override void SetView(ViewAdapterBase view)
        {
            _view = view as RadialBarViewAdapterBase;
            if (_view == null)
            {
                Debug.LogError(GetType().Name + ":: No view component found!");
                _view = NullRadialBarViewAdapter.Instance;
                return;
            }
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;

            _user = _player.GameInput.User;
            _user.UsedOnObject += User_UsedOnObject;

            _raycaster = _player.GameInput.Raycaster;
            _raycaster.EnterObject += Raycaster_EnterObject;
            _raycaster.LeaveObject += Raycaster_LeaveObject;
        }

        private void OnDestroy()
        {
            if (_user != null)
                _user.UsedOnObject -= User_UsedOnObject;

            if (_raycaster != null)
            {
                _raycaster.EnterObject -= Raycaster_EnterObject;
                _raycaster.LeaveObject -= Raycaster_LeaveObject;
            }
        }

        private void User_UsedOnObject(IBase obj)
        {
            // A running sequence already tracks the value, so only an idle bar is refreshed after
            // a use.
            if (!_showSequence.IsRunning)
                Refresh(RefreshUIMode.Refresh);
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            if (_suspended)
                return;

            if (BravaNia.IsNullOrDestroyed(obj))
                return;

            // Objects that carry a WorldSpaceAttributeController are skipped, and the bar is left
            // as it is.
            if (obj.transform.TryGetComponent<WorldSpaceAttributeController>(out _))
                return;

            _displayable = obj as IHaveAttribute;
            if (BravaNia.IsNullOrDestroyed(_displayable))
            {
                _view.CanvasGroup.transform.gameObject.SetActive(false);
                return;
            }

            // A constructable whose Construction value is exactly 1 gets no bar; any other value
            // still shows.
            if (!BravaNia.IsNullOrDestroyed(obj as IConstructable) && _displayable.Type == IconType.Construction && _displayable.GetValue() == 1f)
            {
                _view.CanvasGroup.transform.gameObject.SetActive(false);
                return;
            }

            Reset();
            // The old coroutine is killed first so that two sequences never drive the same bar.
            // _displayable has already been replaced above.
            Timing.KillCoroutines(_showSequence);
            _showSequence = Timing.RunCoroutine(Show_Sequence());
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            Timing.KillCoroutines(_showSequence);
            FadeOutAndReset();
        }

        private System.Collections.Generic.IEnumerator<float> Show_Sequence()
        {
            // Snaps the fill to the new value so the bar does not animate from the previous
            // target. Negative values are clamped, so -0.2 shows as 0.
            _view.RadialBar.Fill = Mathf.Max(0f, _displayable.GetValue());
            _view.SetIcon(_displayable.Type);
            _view.CanvasGroup.transform.gameObject.SetActive(true);
            // Loops one frame at a time until _displayable fails the BravaNia.IsNullOrDestroyed
            // check or the coroutine is killed.
            while (!BravaNia.IsNullOrDestroyed(_displayable))
            {
                _view.RadialBar.SmoothFill(Mathf.Max(0f, _displayable.GetValue()), 15f);
                yield return 0f;
            }
        }

        private void FadeOutAndReset()
        {
            LeanTween.value(gameObject, FadeCallback, 1f, 0f, 0.2f).setOnComplete(Reset);
        }

        private void Reset()
        {
            LeanTween.cancel(gameObject);

            _view.CanvasGroup.Alpha = 1f;
            _view.CanvasGroup.transform.gameObject.SetActive(false);
        }

        public void Suspend(bool suspend)
        {
            _suspended = suspend;
            Refresh(_suspended ? RefreshUIMode.Destroy : RefreshUIMode.Refresh);
        }

        public void Refresh(RefreshUIMode mode)
        {
            switch (mode)
            {
                case RefreshUIMode.Destroy:
                    Reset();
                    break;
                case RefreshUIMode.Refresh:
                    Raycaster_EnterObject(_raycaster.CurrentObject);
                    break;
            }
        }

        private void FadeCallback(float value)
        {
            _view.CanvasGroup.Alpha = value;
        }
    }
}
