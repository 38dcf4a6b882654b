/*
 * Shows a male or female character preview. SetState turns on one of two containers from the Male
 * flag, and Show and Hide toggle the outer container before calling the base. A sceneLoaded
 * handler, subscribed in Awake and removed in OnDestroy, destroys the preview camera and canvas
 * once any scene other than the main menu loads.
 */
using UnityEngine;
using Prinelix.Intro;

namespace Prinelix.UI
{
    public class PlayerPreviewView : PlayerPreviewViewBase
    {
        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private GameObject _container;
        [SerializeField]
        private GameObject _maleCharacterContainer;
        [SerializeField]
        private GameObject _femaleCharacterContainer;

        private void Awake()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_SceneLoaded;
        }

        public override void SetState(PlayerModelPreviewFlags flags)
        {
            // Flags without Male, including none at all, show the female container.
            bool isMale = flags.HasFlag(PlayerModelPreviewFlags.Male);
            
            _maleCharacterContainer.SetActive(isMale);
            _femaleCharacterContainer.SetActive(!isMale);
        }

        public override void Show()
        {
            _container.SetActive(true);
            base.Show();
        }

        public override void Hide()
        {
            _container.SetActive(false);
            base.Hide();
        }

        private void SceneManager_SceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            if (scene.buildIndex != (int)SceneIndex.MainMenu)
            {
                // The null checks cover a camera or canvas left unassigned or already destroyed by
                // an earlier load.
                if (_camera != null)
                {
                    Prinelix.Utilities.BravaNia.Destroy(_camera.gameObject);
                }
                if (_canvas != null)
                {
                    Prinelix.Utilities.BravaNia.Destroy(_canvas.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
        }
    }
}
