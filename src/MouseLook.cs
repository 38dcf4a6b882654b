/*
 * Turns look input into a smoothed camera rotation each frame, keeping yaw in _rotationX and pitch
 * in _rotationY. Initialize must run first: it subscribes to options changes and loads sensitivity
 * and smoothing. Free look limits pitch to ±85. The Clamp flags, ClampViewToPos and
 * ClampViewToPosUpdate restrict both axes around a base angle. With lerpAngles set, a single frame
 * maps stick deflection straight onto the clamp range. DoAimAssist swaps in lower sensitivities
 * while something on the aim-assist layers lies ahead, and ResetAimAssist restores the loaded
 * values.
 */
using Prinelix;
using Prinelix.Events;
using UnityEngine;
using Rewired;

public class MouseLook : MonoBehaviour, IAimAssist, INeedPlayerComponent, IIdleUntilInitialized
{
	private const float _clampedSmoothing = 2f;

	private const float _minimumY = -85f;

	private const float _maximumY = 85f;

	[SerializeField]
	private Camera _camera;

	[SerializeField]
	private LayerMask _aimAssistLayerMask;

	private IPlayer _player;

	/// <summary>
	/// Set by ClampViewToPosUpdate; the next Update applies the clamp once and clears it.
	/// </summary>
	public bool _clampViewUpdate;

	/// <summary>
	/// True after any unclamped frame, so the next ClampViewToPosUpdate reseeds yaw from the base
	/// angle.
	/// </summary>
	private bool _resetUpdateClamp = true;

	/// <summary>
	/// Used as the blend divisor in Update: the rotation follows at 10 / blend per second, so a
	/// larger value means slower following.
	/// </summary>
	private float _smoothing = 0.5f;

	private float _sensitivityX = 5f;

	private float _sensitivityY = 5f;

	private float _aimAssistSensitivityX = 2.5f;

	private float _aimAssistSensitivityY = 2.5f;

	private float _verticalMin = -40f;

	private float _verticalMax = 40f;

	private float _horizontalMin = -40f;

	private float _horizontalMax = 40f;

	private float _rotationY;

	private float _rotationX;

	private bool _invertMouseY;

	private float _originalSensitivityX;

	private float _originalSensitivityY;

	/// <summary>
	/// Base look direction that Update applies on top of the yaw; zero means none.
	/// </summary>
	private Vector3 _angle;

	private bool _lerpAngles;

	private float _timeSinceLastMoved;

	private bool _initialized;

	public LayerMask AimAssistLayerMask => _aimAssistLayerMask;

	IPlayer INeedPlayerComponent.Player => _player;

	public bool ClampSkinning { get; set; }

	public bool ClampLedge { get; set; }

	public bool ClampLadder { get; set; }

	public bool ClampWatch { get; set; }

	public bool ClampIntro { get; set; }

	public float RotationY => _rotationY;

	public float RotationX => _rotationX;

	public Vector3 CamAngle => _angle;

	public float TimeSinceLastMoved => _timeSinceLastMoved;

	public bool IsInitialized => _initialized;

	/// <summary>
	/// Runs only once; Update does nothing until it has been called.
	/// </summary>
	public void Initialize()
	{
		if (!_initialized)
		{
			_initialized = true;
			EventManager.AddListener<OptionsAppliedEvent>(new EventManager.EventDelegate<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent));
			LoadOptions();
		}
	}

	public void SetPlayer(IPlayer player)
	{
		_player = player;
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener<OptionsAppliedEvent>(new EventManager.EventDelegate<OptionsAppliedEvent>(EventManager_OptionsAppliedEvent));
	}

	private void EventManager_OptionsAppliedEvent(OptionsAppliedEvent e)
	{
		LoadOptions();
	}

	/// <summary>
	/// Sensitivity is 6 × the setting with a floor of 0.01, so a setting of 0.5 gives 3. The
	/// originals are saved here for ResetAimAssist, and reloading options replaces any aim-assist
	/// values in effect.
	/// </summary>
	public void LoadOptions()
	{
		_smoothing = Options.InputSettings.MouseSmoothness * 2f;
		_invertMouseY = Options.InputSettings.InvertY == Quality_OFF_ON.ON;
		_sensitivityX = Mathf.Max(0.01f, 6f * Options.InputSettings.MouseSensitivity);
		_sensitivityY = Mathf.Max(0.01f, 6f * Options.InputSettings.MouseSensitivity);
		_originalSensitivityX = _sensitivityX;
		_originalSensitivityY = _sensitivityY;
		Debug.Log((object)"MouseLook:: Loaded from settings.");
	}

	public void Update()
	{
		if (!_initialized || LevelLoader.IsLoadingScene())
		{
			return;
		}
		MovementTimer();
		float blend = _smoothing;
		// One-frame absolute mode. With no inversion, a raw vertical value of 0.5 becomes -0.5,
		// which gives a pitch of 0.5 × _verticalMin (-40) = -20. A horizontal value of 0.5 gives a
		// yaw of 0.5 × 40 = 20. The caller must request this again each frame to keep it on.
		if (_lerpAngles)
		{
			float axisRelative = _invertMouseY ? RewiredUtilities.GetAxisRelative(_player.Input, RewiredAction.Look_Vertical, EDeltaTimeType.Smoothed) : (0f - RewiredUtilities.GetAxisRelative(_player.Input, RewiredAction.Look_Vertical, EDeltaTimeType.Smoothed));
			_rotationY = Mathf.Abs(axisRelative) * ((axisRelative < 0f) ? _verticalMin : _verticalMax);
			float axis = _player.Input.GetAxis(RewiredAction.Look_Horizontal);
			_rotationX = Mathf.Abs(axis) * ((axis < 0f) ? _horizontalMin : _horizontalMax);
			_clampViewUpdate = false;
			blend = 5f;
			if (Mathf.Abs(axis) + Mathf.Abs(axisRelative) < Mathf.Epsilon)
			{
				float easedYaw = Mathf.LerpAngle(_rotationX, 0f, Time.deltaTime);
				_rotationX = ((Mathf.Abs(easedYaw - _rotationX) < 0.01f) ? 0f : easedYaw);
				float easedPitch = Mathf.LerpAngle(_rotationY, 0f, Time.deltaTime);
				_rotationY = ((Mathf.Abs(easedPitch - _rotationY) < 0.01f) ? 0f : easedPitch);
			}
			_lerpAngles = false;
		}
		else
		{
			// Dividing by zoom slows turning when zoomed: at zoom 2, a delta of 5 becomes 2.5.
			// Without inversion the delta is subtracted, so positive input lowers the x angle and
			// tilts the view up.
			float pitchDelta = RewiredUtilities.GetAxisRelative(_player.Input, RewiredAction.Look_Vertical, EDeltaTimeType.Smoothed) * _sensitivityY / _player.SpyGlass.ZoomLevel;
			_rotationY += ((!_invertMouseY) ? -pitchDelta : pitchDelta);
			_rotationX += RewiredUtilities.GetAxisRelative(_player.Input, RewiredAction.Look_Horizontal, EDeltaTimeType.Smoothed) * _sensitivityX / _player.SpyGlass.ZoomLevel;
			// Wraps yaw by one turn only once it passes ±360.
			if (_rotationX < -360f)
			{
				_rotationX += 360f;
			}
			if (_rotationX > 360f)
			{
				_rotationX -= 360f;
			}
			// Any clamp flag, or a pending update clamp, limits yaw and pitch to the current
			// ranges and uses blend 2, a follow rate of 5 per second.
			if (ClampSkinning || ClampLedge || ClampLadder || ClampWatch || ClampIntro || _clampViewUpdate)
			{
				_clampViewUpdate = false;
				blend = 2f;
				_rotationX = ClampAngle(_rotationX, _horizontalMin, _horizontalMax);
				_rotationY = Mathf.Clamp(_rotationY, _verticalMin, _verticalMax);
			}
			else
			{
				_resetUpdateClamp = true;
				_rotationY = Mathf.Clamp(_rotationY, -85f, 85f);
			}
		}
		// The final rotation takes yaw from this yaw combined with the base angle, pitch straight
		// from _rotationY, and no roll.
		Quaternion yaw = Quaternion.Euler(0f, _rotationX, 0f);
		if (_angle != Vector3.zero)
		{
			yaw *= Quaternion.LookRotation(_angle);
		}
		Vector3 euler = transform.eulerAngles;
		euler.x = _rotationY;
		euler.y = yaw.eulerAngles.y;
		euler.z = 0f;
		// Example: blend 2 and deltaTime 0.02 give t = 0.1. If smoothness is 0, blend is 0, the
		// factor becomes infinite, and Lerp clamps it to 1, which snaps the view.
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(euler), 10f / blend * Time.deltaTime);
	}

	public void DoAimAssist()
	{
		Ray ray = new Ray(_camera.transform.position, _camera.transform.forward);
		// Casts a sphere of radius 2 up to 30 units along the camera's forward direction against
		// the aim-assist mask.
		if (Physics.SphereCast(ray, 2f, 30f, _aimAssistLayerMask.value))
		{
			_sensitivityX = _aimAssistSensitivityX;
			_sensitivityY = _aimAssistSensitivityY;
		}
		else
		{
			ResetAimAssist();
		}
	}

	public void ResetAimAssist()
	{
		_sensitivityX = _originalSensitivityX;
		_sensitivityY = _originalSensitivityY;
	}

	/// <summary>
	/// Yaw is clamped with the ranges already in place; the new ranges follow, chosen by the first
	/// set flag in the order skinning, ledge, ladder, watch, intro. If no flag is set, the previous
	/// ranges stay.
	/// </summary>
	public void ClampViewToPos(Vector3 rotationAngle)
	{
		_angle = rotationAngle;
		_rotationX = ClampAngle(_angle.y, _horizontalMin, _horizontalMax);
		if (ClampSkinning)
		{
			_verticalMin = -15f;
			_verticalMax = 15f;
			_horizontalMin = -15f;
			_horizontalMax = 15f;
		}
		else if (ClampLedge)
		{
			_verticalMin = -35f;
			_verticalMax = 85f;
			_horizontalMin = -25f;
			_horizontalMax = 25f;
		}
		else if (ClampLadder)
		{
			_verticalMin = -85f;
			_verticalMax = 55f;
			_horizontalMin = -90f;
			_horizontalMax = 90f;
		}
		else if (ClampWatch)
		{
			_verticalMin = -20f;
			_verticalMax = 20f;
			_horizontalMin = -20f;
			_horizontalMax = 20f;
		}
		else if (ClampIntro)
		{
			_verticalMin = -60f;
			_verticalMax = 60f;
			_horizontalMin = -85f;
			_horizontalMax = 85f;
		}
	}

	public void ClampViewToPosUpdate(Vector3 rotationAngle, float xNegClamp, float xClamp, float yNegClamp, float yClamp, bool lerpAngles = false)
	{
		_clampViewUpdate = true;
		_lerpAngles = lerpAngles;
		// Reseeds yaw from the previous base angle and ranges before both are replaced below.
		if (_resetUpdateClamp)
		{
			_rotationX = ClampAngle(_angle.y, _horizontalMin, _horizontalMax);
		}
		_resetUpdateClamp = false;
		_angle = rotationAngle;
		// Only the positive bound is tested: an xClamp of 0 removes the horizontal limit (±360),
		// and a yClamp of 0 falls back to ±85.
		if (xClamp == 0f)
		{
			_horizontalMin = -360f;
			_horizontalMax = 360f;
		}
		else
		{
			_horizontalMin = xNegClamp;
			_horizontalMax = xClamp;
		}
		if (yClamp == 0f)
		{
			_verticalMin = -85f;
			_verticalMax = 85f;
		}
		else
		{
			_verticalMin = yNegClamp;
			_verticalMax = yClamp;
		}
	}

	public void ClampViewToPosUpdate(Vector3 rotationAngle, float xClamp = 0f, float yClamp = 0f, bool lerpAngles = false)
	{
		// Symmetric form: xClamp 30 becomes a range of -30 to 30.
		ClampViewToPosUpdate(rotationAngle, 0f - xClamp, xClamp, 0f - yClamp, yClamp, lerpAngles);
	}

	/// <summary>
	/// Wraps by at most one turn and then clamps, so 370 becomes 10 before clamping.
	/// </summary>
	private float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360f)
		{
			angle += 360f;
		}
		if (angle > 360f)
		{
			angle -= 360f;
		}
		return Mathf.Clamp(angle, min, max);
	}

	private void MovementTimer()
	{
		// Reads raw axes. While they sum to zero the idle time grows, and it stops being added to
		// once it reaches 30 seconds.
		if (_player.Input.GetAxis(RewiredAction.Look_Vertical) + _player.Input.GetAxis(RewiredAction.Look_Horizontal) == 0f)
		{
			if (_timeSinceLastMoved < 30f)
			{
				_timeSinceLastMoved += Time.deltaTime;
			}
		}
		else
		{
			_timeSinceLastMoved = 0f;
		}
	}
}
