/*
 * Shows an image overlay and a blurred menu effect, masked by _blurMaskTexture, while the player's
 * spyglass is active. Turning it on cancels running tweens, enables the overlay, runs a solid fade
 * out and back in through the Fader singleton, applies the mask, shows the menu effect, and tweens
 * the overlay alpha from 0 to 1 over FADE_DURATION. Turning it off tweens the alpha from 1 to 0
 * and, when that finishes, hides the overlay and the menu effect. Start subscribes to the player's
 * SpyGlass.Toggled, so SetPlayer has to run before Start.
 */
using Prinelix.PostEffects;
using UnityEngine;

namespace Prinelix.UI
{
	public class SpyGlassScreenEffect : ControllerBase, INeedPlayerComponent
	{
		public const float FADE_DURATION = 0.5f;
		
		[SerializeField] private UImageViewAdapter _view = null;
		[SerializeField] private Texture2D _blurMaskTexture = null;
		
		public IPlayer Player { get { return _player; } }

		private IPlayer _player = null;
		private IMenuEffectsController _menuEffects;

		public void SetPlayer(IPlayer player)
		{
			_player = player;
			// A null-object controller is used when the camera has none, so Show, Hide and
			// SetMaskTexture can be called without checks.
			_menuEffects = _player.PlayerCamera.Camera.GetComponent<MainMenuEffectsController>() ?? (IMenuEffectsController)NullObject<NullMenuEffectsController>.Instance;
		}

		
		#region Unity Methods

		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("SpyGlassScreenEffect:: No view component assigned!");
			}

			// This guarantees _menuEffects is non-null before the first toggle.
			_menuEffects = _menuEffects ?? (IMenuEffectsController)NullObject<NullMenuEffectsController>.Instance;
			_player.SpyGlass.Toggled += SpyGlass_Toggled;
			_view.Enabled = false;
		}
		#endregion


		#region Interface

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as UImageViewAdapter;

			if (_view == null)
			{
				Debug.LogError("SpyGlassScreenEffect:: No view component assigned!");
			}
		}
		#endregion


		#region Event Handlers

		private void SpyGlass_Toggled(bool activated)
		{
			ToggleEffect(activated);
		}

		private void OnDestroy()
		{
			_player.SpyGlass.Toggled -= SpyGlass_Toggled;
		}
		#endregion
		
		#region Fades

		private void ToggleEffect(bool activated)
		{
			// Cancelling first stops a half-finished fade-out from calling FadedOut and hiding the
			// overlay after it was turned back on.
			LeanTween.cancel(gameObject);
			if (activated)
			{
				_view.Enabled = activated;
				// The fader goes out and then, from its completion callback, back in, each step
				// taking FADE_DURATION: 0.5 s out, then 0.5 s in. The null-conditional skips both
				// steps when no Fader instance exists.
				Singleton<Fader>.Instance?.FadeOut(FADE_DURATION, FadeMode.Solid, () => Singleton<Fader>.Instance?.FadeIn(FADE_DURATION, FadeMode.Solid));
				_menuEffects.SetMaskTexture(_blurMaskTexture);
				_menuEffects.Show();
				LeanTween.value(gameObject, Fade, 0.0f, 1.0f, FADE_DURATION);
			}
			else
			{
				// The overlay stays enabled during the fade-out, and only FadedOut disables it
				// once alpha reaches 0.
				LeanTween.value(gameObject, Fade, 1.0f, 0.0f, FADE_DURATION).setOnComplete(FadedOut);
			}
		}

		private void FadedOut()
		{
			_view.Enabled = false;
			_menuEffects?.Hide();
		}

		private void Fade(float value)
		{
			// Only alpha changes; the image's RGB is preserved.
			_view.Color = new Color(_view.Color.r, _view.Color.g, _view.Color.b, value);
		}
		#endregion
	}
}
