using Prinelix;
using System;
using Prinelix.Events;
using UnityEngine;

namespace Renmelia
{
    /// <summary>
    /// player spyglass controller
    /// </summary>
    public class SpyGlass : MonoBehaviour, INeedPlayerComponent
    {
        /// <summary>
        /// zoom duration
        /// </summary>
        public const float ZOOM_DURATION = 0.3f;
        
        /// <summary>
        /// spyglass toggled callback (true -> spyglass activated, false -> spyglass deactivated)
        /// </summary>
        public event Action<bool> Toggled;

        /// <summary>
        /// normal zoom
        /// </summary>
        private const int NORMAL_ZOOM_LEVEL = 1;

        /// <summary>
        /// x2 zoom
        /// </summary>
        private const int X2_ZOOM_LEVEL = 2;

        /// <summary>
        /// maximum zoom
        /// </summary>
        private const int MAX_ZOOM_LEVEL = 8;

        /// <summary>
        /// Zoom multiplier at percent 0: 1 when the spyglass is off, 2 when it is on.
        /// </summary>
        float _currentNormalZoom = 1f;

        float _currentNormalFOV = 0f;

        float _currentFOV = 0f;

        float _targetFOV = 0f;

        float _currentZoomLevel = 1f;

        /// <summary>
        /// the current fov value for a "full" zoom
        /// </summary>
        private float FULL_ZOOM_FOV => 2f * Mathf.Atan(Mathf.Tan(Cameras.DefaultFOV * 0.5f * Mathf.Deg2Rad) / MAX_ZOOM_LEVEL) * Mathf.Rad2Deg;

        /// <summary>
        /// the current fov value for a x2 zoom
        /// </summary>
        private float X2_ZOOM_FOV => 2f * Mathf.Atan(Mathf.Tan(Cameras.DefaultFOV * 0.5f * Mathf.Deg2Rad) / X2_ZOOM_LEVEL) * Mathf.Rad2Deg;

        /// <summary>
        /// virtual handler for the toggled event
        /// </summary>
        protected virtual void OnToggled(bool activated)
        {
            this.Toggled?.Invoke(activated);
        }

        /// <summary>
        /// the current zoom level
        /// </summary>
        public float ZoomLevel
        {
            get
            {
                return _currentZoomLevel;
            }
        }

        private IPlayer _player;

        IPlayer INeedPlayerComponent.Player { get { return this._player; } }

        /// <summary>
        /// set current player
        /// </summary>
        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        /// <summary>
        /// prepare component with zoom configuration
        /// </summary>
        internal void Setup(bool activate)
        {
            this.OnToggled(activate);
            
            if (false == activate)
            {
                _currentNormalZoom = NORMAL_ZOOM_LEVEL;
                _currentNormalFOV = Cameras.DefaultFOV;
            }
            else
            {
                _currentNormalZoom = X2_ZOOM_LEVEL;
                _currentNormalFOV = this.X2_ZOOM_FOV;
            }
        }

        /// <summary>
        /// percent 0 gives the base zoom, 1 gives MAX_ZOOM_LEVEL. With the spyglass on, 0.5 gives
        /// level 5 and an FOV midway between the x2 and full-zoom values.
        /// </summary>
        public void SetZoomPercent(float percent)
        {
            _currentZoomLevel = Mathf.Lerp(_currentNormalZoom,MAX_ZOOM_LEVEL, percent);
            _targetFOV = Mathf.Lerp(this.FULL_ZOOM_FOV, _currentNormalFOV, 1- percent);
            // Starts the tween from the camera's live FOV, so a zoom change mid-tween continues
            // smoothly.
            _currentFOV = _player.PlayerCamera.Camera.fieldOfView;
            // Cancels any running tween on this object so two tweens do not fight over the FOV.
            LeanTween.cancel(gameObject);

            LeanTween.value(gameObject, Zoom, _currentFOV, _targetFOV, ZOOM_DURATION);
            EventManager.RaiseEvent<SpyGlassZoomChangedEvent>(new SpyGlassZoomChangedEvent(_currentZoomLevel));
        }

        private void Zoom(float fov)
        {
            _player.PlayerCamera.Camera.fieldOfView = fov;
        }
    }
}
