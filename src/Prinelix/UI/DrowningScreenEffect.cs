/*
 * Darkens the screen while the player is drowning. Each DrowningUpdated value becomes the alpha of
 * a black tint on a texture view, and DrowningRestored hides that view. Start hides the view on
 * startup. Start and SetView both substitute a null adapter when no texture view is assigned.
 * Handlers are attached in SetPlayer and detached in OnDestroy only when a player was set.
 */
using UnityEngine;

namespace Prinelix.UI
{
	public class DrowningScreenEffect : ControllerBase, INeedPlayerComponent
	{ 
		[SerializeField] private UTextureViewAdapter _view = null;

#region Unity Methods
		private void Start()
		{
			if (_view == null)
			{
				Debug.LogError("DrowningScreenEffect:: No view component assigned!");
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
				Debug.LogError("DrowningScreenEffect:: No view component assigned!");
				_view = NullRawTextureViewAdapter.Instance;
			}
		}


		// local player component
		public IPlayer Player { get { return _player; } }

		private IPlayer _player = null;
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_player.Statistics.DrowningUpdated += PlayerStatistics_DrowningUpdated;
			_player.Statistics.DrowningRestored += PlayerStatistics_DrowningRestored;
		}

		private void OnDestroy()
		{
			if (_player != null)
			{
				_player.Statistics.DrowningUpdated -= PlayerStatistics_DrowningUpdated;
				_player.Statistics.DrowningRestored -= PlayerStatistics_DrowningRestored;
			}
		}
#endregion


#region Event Handlers
		private void PlayerStatistics_DrowningUpdated(float value)
		{
			_view.Enabled = true;
			// The event value is used directly as alpha with no clamping here, so 0 gives a clear
			// tint and 1 gives solid black.
			_view.Color = new Color(0.0f, 0.0f, 0.0f, value);
		}

		private void PlayerStatistics_DrowningRestored()
		{
			// Disabling the view is enough to clear the effect, because the next update sets the
			// color again.
			_view.Enabled = false;
		}
#endregion
	}
}
