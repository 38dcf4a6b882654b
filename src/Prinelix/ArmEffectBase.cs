/*
 * Turns a renderer on or off as the player's statistics report matching effects being applied or
 * removed. SetPlayer must run before Start, because Start subscribes only when statistics are
 * already set, and OnDestroy unsubscribes the same handlers. Subclasses decide which effects match
 * through CheckPlayerEffect.
 */
using UnityEngine;

namespace Prinelix
{
	public abstract class ArmEffectBase : MonoBehaviour
	{
		[SerializeField]
		private Renderer _view;

		private Statistics _statistics;

		private bool _active;

		protected abstract bool CheckPlayerEffect(PlayerEffect effect);

		public void SetPlayer(IPlayer player)
		{
			_statistics = player.Statistics;
		}

		private void Start()
		{
			if (_statistics != null)
			{
				_statistics.PlayerEffectApplied += PlayerStatistics_EffectApplied;
				_statistics.PlayerEffectRemoved += PlayerStatistics_EffectRemoved;
			}
		}

		private void OnDestroy()
		{
			if (_statistics != null)
			{
				_statistics.PlayerEffectApplied -= PlayerStatistics_EffectApplied;
				_statistics.PlayerEffectRemoved -= PlayerStatistics_EffectRemoved;
			}
		}

		private void PlayerStatistics_EffectApplied(PlayerEffect effect)
		{
			if (CheckPlayerEffect(effect))
			{
				_active = true;
				SetRenderer(_active);
			}
		}

		private void PlayerStatistics_EffectRemoved(PlayerEffect effect)
		{
			if (CheckPlayerEffect(effect))
			{
				_active = false;
				SetRenderer(_active);
			}
		}

		/// <summary>
		/// Switches the whole view object, separately from the renderer flag that effect events
		/// control.
		/// </summary>
		public void SetActive(bool enabled)
		{
			_view.gameObject.SetActive(enabled);
		}

		private void SetRenderer(bool enabled)
		{
			_view.enabled = enabled;
			if (enabled == true && _active == false)
			{
				_view.enabled = false;
			}
		}
	}
}
