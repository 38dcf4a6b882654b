/*
 * Shows a full-screen texture whenever the player's statistics raise Damaged. The texture starts
 * opaque white, its alpha fades from 1 to 0 over 5 seconds through a LeanTween value tween, and
 * then it is hidden. The view comes from the inspector or SetView, and a null adapter stands in
 * when it is missing so later calls need no checks. SetPlayer subscribes to the damage event and
 * OnDestroy removes the handler if a player was set.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class DamageScreenEffect : ControllerBase, INeedPlayerComponent
	{
		[SerializeField] private UTextureViewAdapter _view = null;


#region Unity Methods

		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("DamageScreenEffect:: No view component assigned!");
				_view = NullRawTextureViewAdapter.Instance;
			}

			// Start hides the overlay so it stays invisible until the first damage event.
			_view.Enabled = false;
		}
#endregion


#region Interface

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as UTextureViewAdapter;

			if (_view == null)
			{
				Debug.LogError("DamageScreenEffect:: No view component assigned!");
				_view = NullRawTextureViewAdapter.Instance;
			}
		}

		
		public IPlayer Player { get { return _player; } }
		
		private IPlayer _player = null;
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_player.Statistics.Damaged += PlayerStatistics_Damaged;
		}

		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.Statistics.Damaged -= PlayerStatistics_Damaged;
			}
		}

#endregion


#region Event Handlers

		private void PlayerStatistics_Damaged()
		{
			// Passing false means the cancelled tween's completion callback does not run. Repeated
			// damage therefore restarts the fade from full opacity, and an older tween cannot hide
			// the view partway through the new fade.
			LeanTween.cancel(gameObject, false);

			_view.Enabled = true;
			_view.Color = Color.white;

			// Each tween step writes the value into the view's alpha through Fade_OnUpdate. When
			// the tween ends, Fade_OnComplete disables the view.
			LeanTween.value(gameObject, 1.0f, 0.0f, 5.0f)
				.setOnUpdate(Fade_OnUpdate)
				.setOnComplete(Fade_OnComplete);
		}

		#endregion


		#region Tween Callbacks

		private void Fade_OnUpdate(float value)
		{
			// Only the alpha changes; the white RGB set by the damage handler is kept.
			var c = _view.Color;
			c.a = value;
			_view.Color = c;
		}

		private void Fade_OnComplete()
		{
			_view.Enabled = false;
		}
#endregion
	}
}
