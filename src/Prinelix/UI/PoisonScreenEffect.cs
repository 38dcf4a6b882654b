/*
 * Shows a full-screen texture whenever the player's statistics raise Poisoned. The texture starts
 * opaque white, fades its alpha from 1 to 0 over 5 seconds with a LeanTween value tween, and is
 * then hidden. A null adapter replaces a missing view, so later calls need no checks. SetPlayer
 * subscribes to the poison event and OnDestroy unsubscribes when a player exists.
 */
using UnityEngine;

namespace Prinelix.UI
{	
	public class PoisonScreenEffect : ControllerBase, INeedPlayerComponent
	{
		[SerializeField] private UTextureViewAdapter _view = null;

#region Unity Methods

		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("PoisonScreenEffect:: No view component assigned!");
				_view = NullRawTextureViewAdapter.Instance;
			}
			
			_view.Enabled = false;
		}
#endregion


#region Interface

		public override void SetView(ViewAdapterBase view)
		{
			_view = view as UTextureViewAdapter;

			if (_view == null)
			{
				Debug.LogError("PoisonScreenEffect:: No view component assigned!");
				_view = NullRawTextureViewAdapter.Instance;
			}
		}

		
		public IPlayer Player { get { return _player; } }
		
		private IPlayer _player = null;
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_player.Statistics.Poisoned += PlayerStatistics_Poisoned;
		}

		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.Statistics.Poisoned -= PlayerStatistics_Poisoned;
			}
		}

#endregion


#region Event Handlers

		private void PlayerStatistics_Poisoned()
		{
			// Cancelling with false skips the old tween's completion, so a repeated poison event
			// restarts the fade at full opacity instead of being hidden by the earlier tween.
			LeanTween.cancel(gameObject, false);

			_view.Enabled = true;
			_view.Color = Color.white;

			LeanTween.value(gameObject, 1.0f, 0.0f, 5.0f)
				.setOnUpdate(Fade_OnUpdate)
				.setOnComplete(Fade_OnComplete);
		}

		#endregion


		#region Tween Callbacks

		private void Fade_OnUpdate(float value)
		{
			// Only the alpha is replaced; the white set by the handler stays.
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
