/*
 * Controls the player's wrist watch, a 2D view rendered to a texture shown on a 3D watch mesh.
 * SetPlayer must run before the two-view Initialize, which reads the player's gender and wires
 * view events; the parameterless Initialize only enables the Update loop. The character's left-arm
 * show and hide events drive Show and Hide, which swap input maps, suspend the player UI and
 * refresh every readout. Update runs CheckWarning, which times low-health notifications and holds
 * them back for 90 seconds after each Show.
 */
using UnityEngine;
using UnityEngine.Events;
using Prinelix.UI;

namespace Prinelix
{
	public class WatchController : MonoBehaviour, INeedPlayerComponent, IIdleUntilInitialized
	{
		[SerializeField]
		private WatchViewAdapterBase _2dView;

		[SerializeField]
		private WatchScreenViewAdapterBase _3dView;

		/// <summary>
		/// Show sets _delayed; the next CheckWarning clears it and restarts the timer with a
		/// 90-second wait.
		/// </summary>
		private bool _delayed = false;
		private float _timer = 0;
		private float _time = 0;

		[SerializeField]
		private UnityEvent _onShowView;
		[SerializeField]
		private UnityEvent _onHideView;
		[SerializeField]
		private UnityEvent _onWatchModeChanged;
		[SerializeField]
		private UnityEvent _onLowHealthNotify;
		[SerializeField]
		private UnityEvent _onCriticalHealthNotify;
		[SerializeField]
		private UnityEvent _onDelayNotifications;
		[SerializeField]
		private UnityEvent _onPlayerEffectApplied;

		
		private IPlayer _player;

		public IPlayer Player { get { return _player; } }

		/// <summary>
		/// Set only by the parameterless Initialize; until then Update does nothing.
		/// </summary>
		private bool _initialize = false;
		public bool IsInitialized => _initialize;

		public void SetPlayer(IPlayer player)
		{
			_player = player;

			_player.Character.ShowLeftArm += PlayerCharacter_ShowLeftArm;
			_player.Character.HideLeftArm += PlayerCharacter_HideLeftArm;
			_player.Statistics.PlayerEffectApplied += PlayerStatistics_PlayerEffectApplied;
		}

		public void Initialize()
		{
			if (_initialize)
				return;

			_initialize = true;
		}

		/// <summary>
		/// Needs SetPlayer first, since it reads the player's gender. Missing views are replaced by
		/// null-object instances and logged, so later calls can use them without checks.
		/// </summary>
		public void Initialize(WatchViewAdapterBase watchView, WatchScreenViewAdapterBase watchScreenView)
		{
			_2dView = watchView;
			_3dView = watchScreenView;

			if (_2dView == null)
			{
				_2dView = NullWatchViewAdapter.Instance;
				Debug.LogError("Watch:: No 2D view found!");
			}

			if (_3dView == null)
			{
				_3dView = NullWatchScreenViewAdapterBase.Instance;
				Debug.LogError("Watch:: No 3D view found!");
			}

			_2dView.SetController(this);
			_2dView.SetWatchMode(0);
			_2dView.ShowView += WatchViewAdapterBase_ShowView;
			_2dView.HideView += WatchViewAdapterBase_HideView;

			// The 3D watch face shows the 2D view's camera render texture.
			_3dView.SetWatchTexture(_2dView.Camera.targetTexture);
			_3dView.SetWatchMesh(_player.Gender);
			_3dView.SetBacklight(false);

			Atmosphere.Instance.SunsetEvent += Atmosphere_SunsetEvent;
			// Called once directly so the backlight matches the current time of day straight away.
			Atmosphere_SunsetEvent();
		}

		/// <summary>
		/// Each source is checked separately because destruction can come before SetPlayer or the
		/// two-view Initialize has run.
		/// </summary>
		private void OnDestroy()
		{
			if (_2dView != null)
			{
				_2dView.ShowView -= WatchViewAdapterBase_ShowView;
				_2dView.HideView -= WatchViewAdapterBase_HideView;
			}

			if (_player != null)
			{
				if (_player.Character != null)
				{
					_player.Character.ShowLeftArm -= PlayerCharacter_ShowLeftArm;
					_player.Character.HideLeftArm -= PlayerCharacter_HideLeftArm;
				}

				if (_player.Statistics != null)
				{
					_player.Statistics.PlayerEffectApplied -= PlayerStatistics_PlayerEffectApplied;
				}
			}

			if (Atmosphere.Instance != null)
				Atmosphere.Instance.SunsetEvent -= Atmosphere_SunsetEvent;
		}

		private void Atmosphere_SunsetEvent()
		{
			if (!ViewsLoaded())
				return;

			bool night = !Atmosphere.Instance.DayTime;
			_3dView.SetBacklight(night);
		}

		private void PlayerCharacter_ShowLeftArm()
		{
			Show();
		}

		private void PlayerCharacter_HideLeftArm()
		{
			Hide();
		}

		private void PlayerStatistics_PlayerEffectApplied(PlayerEffect effect)
		{
			_onPlayerEffectApplied?.Invoke();
		}

		private void WatchViewAdapterBase_ShowView()
		{
			_onShowView?.Invoke();
		}

		private void WatchViewAdapterBase_HideView()
		{
			_onHideView?.Invoke();
		}

		private void Update()
		{
			if (!_initialize)
				return;

			CheckWarning();
		}

		public void Show()
		{
			if (!ViewsLoaded())
				return;

			// Input maps, UI suspension and the show events change only when the watch goes from
			// hidden to visible; the readouts below refresh on every call.
			if (!_2dView.Visible)
			{
				// Enables the PhysicalPlayer maps and disables PlayerUI while the watch is up;
				// Hide reverses both.
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, true, RewiredCategory.PlayerMapFlags.PhysicalPlayer);
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, false, RewiredCategory.PlayerMapFlags.PlayerUI);

				_player.PlayerUI.Suspend(true);

				_2dView.SetTemperatureUnits(Options.GeneralSettings.Temperature);

				_2dView.Show();
				_3dView.Show();

				_onShowView.Invoke();
			}

			_delayed = true;

			Sunburn sunburn = _player.Statistics.GetPlayerEffect<Sunburn>();
			// The UV readout shows the none label when the player is protected or outside daytime
			// UV.
			string uvIndex = (sunburn.Protected || !sunburn.IsDayTimeUV() ? "PLAYER_WATCH_UV_INDEX_LABEL_NONE" : UVIndexUtility.GetFormattedUVIndex(AtmosphereTemperature.Instance.GetUVIndex()));

			_2dView.SetUVIndex(uvIndex);
			_2dView.SetClock(GameTime.GetFormattedTime());
			_2dView.SetDate(GameCalendar.Instance.GetDate());
			_2dView.SetDays(GameCalendar.Instance.DaysElapsed.ToString());
			_2dView.SetHealth(_player.Statistics.HealthPercent * 7f / 7f);
			_2dView.SetHunger(_player.Statistics.CaloriesPercent * 7f / 7f);
			_2dView.SetThirst(_player.Statistics.FluidsPercent * 7f / 7f);
			_2dView.SetSleep((1f - sunburn.SunExposureTime) * 7f / 7f);
			_2dView.SetHunting(_player.PlayerSkills.HuntingDisplayedPercent * 7f / 7f);
			_2dView.SetCooking(_player.PlayerSkills.CookingDisplayedPercent * 7f / 7f);
			_2dView.SetHarvesting(_player.PlayerSkills.HarvestingDisplayedPercent * 7f / 7f);
			_2dView.SetPhysical(_player.PlayerSkills.PhysicalDisplayedPercent * 7f / 7f);
			_2dView.SetCraftsmanship(_player.PlayerSkills.CraftsmanshipDisplayedPercent * 7f / 7f);

			// Forward wins if both cycle buttons go down in the same frame.
			if (_player.Input.GetButtonDown(RewiredAction.Watch_Cycle_Forward))
			{
				_2dView.CycleWatchModeForward();
				_onWatchModeChanged?.Invoke();
			}
			else if (_player.Input.GetButtonDown(RewiredAction.Watch_Cycle_Backward))
			{
				_2dView.CycleWatchModeBackward();
				_onWatchModeChanged?.Invoke();
			}
		}

		public void Hide()
		{
			if (!ViewsLoaded())
				return;

			if (_2dView.Visible)
			{
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, false, RewiredCategory.PlayerMapFlags.PhysicalPlayer);
				RewiredUtilities.SetAndCacheMapsEnabled(_player.Input, true, RewiredCategory.PlayerMapFlags.PlayerUI);

				_player.PlayerUI.Suspend(false);

				_2dView.Hide();
				_3dView.Hide();

				_onHideView.Invoke();
			}
		}

		/// <summary>
		/// A check fires once _timer reaches _time, and the next wait depends on health. Below 4%
		/// the critical event fires every second, below 10% the low event every 10 s, and below 25%
		/// every 30 s; otherwise there is a silent 30 s wait. _time starts at 0, so the first check
		/// runs on the first initialized frame.
		/// </summary>
		private void CheckWarning()
		{
			if (_delayed)
			{
				_onDelayNotifications?.Invoke();
				_timer = 0;
				_time = 90f;

				_delayed = false;
				return;
			}

			_timer += Time.deltaTime;

			if (_timer < _time)
				return;

			if (_player.Statistics.HealthPercent < 0.04f)
			{
				_onCriticalHealthNotify?.Invoke();
				_timer = 0;
				_time = 1f;
			}
			else if (_player.Statistics.HealthPercent < 0.1f)
			{
				_onLowHealthNotify?.Invoke();
				_timer = 0;
				_time = 10f;
			}
			else if (_player.Statistics.HealthPercent < 0.25f)
			{
				_onLowHealthNotify?.Invoke();
				_timer = 0;
				_time = 30f;
			}
			else
			{
				_timer = 0;
				_time = 30f;
			}
		}

		private bool ViewsLoaded()
		{
			return ((_2dView != null) && (_3dView != null));
		}
	}
}
