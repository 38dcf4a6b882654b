/*
 * Pushes fog height and start distance into the atmospheric fog settings of the camera's
 * post-processing profile, and turns the fog off while the camera is under the ocean. OnEnable
 * finds the settings, applies the serialized values through the setters and records them as the
 * originals. The setters only write overrides once the settings have been found.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	public class AtmosphericFogController : MonoBehaviour
	{
		[SerializeField] private Camera _camera;

		private float _originalHeight;
		private float _originalStartDistance;
		[SerializeField] private float _height;
		[SerializeField] private float _startDistance;

		public float OriginalHeight => _originalHeight;
		public float OriginalStartDistance => _originalStartDistance;

		public float Height
		{
			set
			{
				_height = value;

				// Until OnEnable finds the settings, the value is only stored; OnEnable applies it
				// later.
				if (_settings != null)
				{
					_settings.Height.Override(_height);
				}
			}
		}

		public float StartDistance
		{
			set
			{
				_startDistance = value;

				if (_settings != null)
				{
					_settings.StartDistance.Override(_startDistance);
				}
			}
		}

		private AtmosphericFogSettings _settings;

		private void OnEnable()
		{
			var profile = _camera.GetComponent<PrinelixPfxLayer>().Profile;

			if (profile == null || !profile.TryGetSettings(out _settings))
			{
				enabled = false;
				return;
			}

			Height = _height;
			StartDistance = _startDistance;
			_originalHeight = _height;
			_originalStartDistance = _startDistance;
		}

		private void OnPreRender()
		{
			if (Ceto.Ocean.Instance == null)
			{
				return;
			}

			// Example: an ocean level of 0 and a maximum displacement of 2 give a threshold of
			// -1.02. A camera at y = -1.5 counts as submerged, and the fog is switched off.
			var height = Ceto.Ocean.Instance.level - Ceto.Ocean.Instance.FindMaxDisplacement(true) * 0.51f;
			var submerged = _camera.transform.position.y < height;

			_settings.enabled.Override(!submerged);
		}
	}
}
