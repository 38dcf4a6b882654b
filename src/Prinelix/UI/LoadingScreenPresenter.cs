/*
 * Shows the loading screen with a header, a randomly chosen hint and a progress ticker. It also
 * mirrors loading progress messages into the subheader. The progress listener lives from Start to
 * OnDestroy, independent of Show and Hide.
 */
using Prinelix.Events;
using UnityEngine;

namespace Prinelix.UI
{
    public class LoadingScreenPresenter : MonoBehaviour
    {
        [SerializeField]
        private TextScreenViewAdapterBase _view;
        [SerializeField]
        private LoadingProgressViewBase _ticker;

        /// <summary>
        /// Localization keys for the hints. Show picks one of them uniformly at random.
        /// </summary>
        private readonly string[] _hints = new string[]
        {
            "TEXT_SCREEN_LABEL_LOADING_TIP_1",
            "TEXT_SCREEN_LABEL_LOADING_TIP_2",
            "TEXT_SCREEN_LABEL_LOADING_TIP_3",
            "TEXT_SCREEN_LABEL_LOADING_TIP_4",
            "TEXT_SCREEN_LABEL_LOADING_TIP_5",
            "TEXT_SCREEN_LABEL_LOADING_TIP_6",
            "TEXT_SCREEN_LABEL_LOADING_TIP_7",
            "TEXT_SCREEN_LABEL_LOADING_TIP_8",
            "TEXT_SCREEN_LABEL_LOADING_TIP_9",
            "TEXT_SCREEN_LABEL_LOADING_TIP_10",
            "TEXT_SCREEN_LABEL_LOADING_TIP_11",
            "TEXT_SCREEN_LABEL_LOADING_TIP_12",
            "TEXT_SCREEN_LABEL_LOADING_TIP_13",
            "TEXT_SCREEN_LABEL_LOADING_TIP_14",
            "TEXT_SCREEN_LABEL_LOADING_TIP_15",
            "TEXT_SCREEN_LABEL_LOADING_TIP_16",
            "TEXT_SCREEN_LABEL_LOADING_TIP_17",
            "TEXT_SCREEN_LABEL_LOADING_TIP_18",
            "TEXT_SCREEN_LABEL_LOADING_TIP_19",
            "TEXT_SCREEN_LABEL_LOADING_TIP_20",
            "TEXT_SCREEN_LABEL_LOADING_TIP_21",
            "TEXT_SCREEN_LABEL_LOADING_TIP_22"
        };

        private void Start()
        {
            EventManager.AddListener<LoadingProgressChangedEvent>(EventManager_LoadingProgressChanged);
        }

        private void OnDestroy()
        {
            EventManager.RemoveListener<LoadingProgressChangedEvent>(EventManager_LoadingProgressChanged);
        }

        private void EventManager_LoadingProgressChanged(LoadingProgressChangedEvent e)
        {
            // Each progress event replaces the subheader with that event's message, whether or not
            // the screen is visible.
            _view.SetSubheaderText(e.LoadingMessage);
        }

        public void Show(string header = "TEXT_SCREEN_LABEL_LOADING")
        {
            // Random.Range with integer bounds excludes the maximum, so with 22 keys the index
            // runs from 0 to 21 and never passes the end of the array.
            string hint = _hints[UnityEngine.Random.Range(0, _hints.Length)];
            _view.SetHeaderText(header);
            // The body text is cleared so nothing from a previous use remains.
            _view.SetText(string.Empty);
            _view.SetTooltipText(hint);
            _view.Show();
            _ticker.Show();
        }

        public void Hide()
        {
            _view.Hide();
            _ticker.Hide();
        }
    }
}
