/*
 * Plays a sound for each crafting menu event that a CrafterMenuPresenter raises: opening, closing,
 * and stepping to the next or previous category. Start subscribes the four handlers and OnDestroy
 * removes them, in both cases only if a presenter is assigned. All four handlers share one
 * AudioSource. Each sets its own clip and calls Play, which restarts the source and cuts off any
 * sound still playing.
 */
namespace Prinelix.UI.Crafting
{
    using UnityEngine;

    public class CrafterMenuAudio : MonoBehaviour
    {
        [SerializeField] private CrafterMenuPresenter _crafterMenuPresenter = null;
        /// <summary>
        /// Every handler uses this one source without a null check, so it must be assigned.
        /// </summary>
        [SerializeField] private AudioSource _audio = null;
        [SerializeField] private AudioClip _openClip = null;
        [SerializeField] private AudioClip _closeClip = null;
        [SerializeField] private AudioClip _nextClip = null;
        [SerializeField] private AudioClip _previousClip = null;

        private void Start()
        {
            if (_crafterMenuPresenter != null)
            {
                _crafterMenuPresenter.Opened += CrafterMenuPresenter_Opened;
                _crafterMenuPresenter.Closed += CrafterMenuPresenter_Closed;
                _crafterMenuPresenter.CategoryIncremented += CrafterMenuPresenter_CategoryIncremented;
                _crafterMenuPresenter.CategoryDecremented += CrafterMenuPresenter_CategoryDecremented;
            }
        }

        private void OnDestroy()
        {
            if (_crafterMenuPresenter != null)
            {
                _crafterMenuPresenter.Opened -= CrafterMenuPresenter_Opened;
                _crafterMenuPresenter.Closed -= CrafterMenuPresenter_Closed;
                _crafterMenuPresenter.CategoryIncremented -= CrafterMenuPresenter_CategoryIncremented;
                _crafterMenuPresenter.CategoryDecremented -= CrafterMenuPresenter_CategoryDecremented;
            }
        }

        /// <summary>
        /// The clip is set before Play because Play uses whatever clip the source holds at that
        /// moment.
        /// </summary>
        public void CrafterMenuPresenter_Opened()
        {
            _audio.clip = _openClip;
            _audio.Play();
        }

        public void CrafterMenuPresenter_Closed()
        {
            _audio.clip = _closeClip;
            _audio.Play();
        }

        public void CrafterMenuPresenter_CategoryIncremented()
        {
            _audio.clip = _nextClip;
            _audio.Play();
        }

        public void CrafterMenuPresenter_CategoryDecremented()
        {
            _audio.clip = _previousClip;
            _audio.Play();
        }
    }
}
