/*
 * Simulates a fuel-burning helicopter on a Rigidbody. Each Update samples the wave height through
 * a WaveQuery registered with the BuoyancyManager, animates the rotors, eases lift demand and
 * engine power, and turns the HUD gauges. Move runs on fixed-step timing and first calls
 * CheckEngineFailure, which burns fuel and raises EngineFailed when the tank empties or altitude
 * passes 50. It then applies input-driven attitude and thrust scaled by _engineValue. Altitude
 * input is read by the owner and shared through MultiplayerState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ceto;
using Prinelix.UI;

namespace Prinelix
{
	public class HelicopterVehicleMovement : VehicleMovementBase, IQueryWaves, IHaveFuel
	{
		/// <summary>
		/// Fuel burned per game hour: the idle rate applies when throttle is not positive, the
		/// running rate otherwise. A full 4-unit tank lasts 20 game hours idling or about 4.4 at
		/// throttle.
		/// </summary>
		private const float IDLE_GAS_PER_HOUR = 0.2f;
		private const float RUNNING_GAS_PER_HOUR = 0.9090909f;
		private const float ANGULAR_SMOOTHING_FACTOR = 200f;

		// Movement
		private float _climbRate = 75;
		private float _speedForward = 60;

		private LayerMask _waterLayerMask;
		private bool _underWater;

		/// <summary>
		/// Set on the first EngineFailure call and cleared by CheckEngineFailure; while set, Move
		/// ignores steering and throttle.
		/// </summary>
		private bool _engineFailure = false;
		public event Action<bool> EngineFailed;

		// Fuel.
		private float _fuel;
		public float FuelCapacity => 4f;
		public float Fuel => _fuel;

		// Wave querying.
		private WaveQuery _waveQuery = null;
		bool IQueryWaves.Active => (gameObject != null) && gameObject.activeInHierarchy;
		IEnumerable<WaveQuery> IQueryWaves.WaveQueries => new WaveQuery[] { _waveQuery };
		/// <summary>
		/// Places the wave query at the current XZ position and starts the blade materials
		/// transparent and cut off. These are shared materials, so the change reaches every
		/// renderer using them.
		/// </summary>
		private void Awake()
		{
			_waveQuery = new WaveQuery(transform.position.x, transform.position.z);
			_bladesTransRenderer.sharedMaterial.color = new Color(0f, 0f, 0f, 0f);
			_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", 0f);
		}

		protected override void Start()
		{
			base.Start();

			// While the level is loading, buoyancy registration is queued for the physical-loading
			// phase instead of running now.
			if (LevelLoader.IsLoading(gameObject))
				LevelLoader.CurrentLoader.PhysicalLoading.Add(() => { BuoyancyManager.Instance?.Add(this); });
			else
				BuoyancyManager.Instance?.Add(this);
		}

		protected override void OnDestroy()
		{
			EngineFailed = null;

			BuoyancyManager.Instance?.Remove(this);

			base.OnDestroy();
		}

		private bool _outOfRange = false;
		void IQueryWaves.InRange()
		{
			_outOfRange = false;
		}

		void IQueryWaves.OutOfRange()
		{
			if (_outOfRange)
				return;

			_outOfRange = true;

			LocalizedNotification noti = new LocalizedNotification(new Notification());
			noti.Priority = NotificationPriority.Immediate;
			noti.Duration = 8.0f;
			noti.MessageText.SetTerm("ITEM_NTF_LOST_AT_SEA_DESC");
			noti.MessageText.SetArgs(new string[] { "INTERACTIVE_TYPE_BUILDING_VEHICLE_GYRO" });
			noti.Raise();
		}


		#region Fuel
		[ContextMenu("Set to max fuel")]
		private void Debug_SetMaxFuel()
		{
			((IHaveFuel)this).Refill(100);
		}

		/// <summary>
		/// Accepts no more than the free space, returns the amount taken, and changes nothing when
		/// that amount is zero or negative. Example: with 3.5 in the tank and 2 offered, 0.5 is
		/// taken.
		/// </summary>
		float IHaveFuel.Refill(float availableFuel)
		{
			float refilled = Mathf.Min(FuelCapacity - _fuel, availableFuel);

			if (refilled > 0)
			{
				_fuel += refilled;
				_fuel = Mathf.Clamp(_fuel, 0, FuelCapacity);
			}

			return refilled;
		}
		#endregion

		[SerializeField]
		private Transform[] _blades;
		[SerializeField]
		private Transform _bladesGroup;
		[SerializeField]
		private MeshRenderer _bladesTransRenderer;
		[SerializeField]
		private MeshRenderer _bladesRenderer;
		[SerializeField]
		private Transform MainMotor;
		[SerializeField]
		private Transform SubMotor;

		private float _verticalVelocity = 0;
		private int _altitudeInput = 0;

		//angle, velocity variable
		private float _pitch = 0;
		private float _forwardSpeed = 0;
		private float _yaw = 0;
		private float _roll = 0;
		private float _sideSpeed = 0;

		//engoine variable
		private float _engineValue = 0;

		protected override float GetSteeringInput()
		{
			return base.GetSteeringInput();
		}

		protected override float GetThrottleInput()
		{
			return base.GetThrottleInput();
		}

		/// <summary>
		/// Non-owners replay the value the owner published in Input; locally, descend wins when
		/// both buttons are held.
		/// </summary>
		private int GetAltitudeInput()
		{
			if (!Operator.IsOwner)
				return Operator.MultiplayerState.VehicleAltitudeInput;
			else
			{
				if (Operator.Input.GetButton(RewiredAction.Vehicle_Descend))
					return -1;
				else
				{
					if (Operator.Input.GetButton(RewiredAction.Vehicle_Ascend))
						return 1;
					else
						return 0;
				}
			}
		}

		/// <summary>
		/// Half the load comes from engine power, and while operating up to half more comes from
		/// positive lift demand. Example: _engineValue 1 with _verticalVelocity 0.6 gives 0.8.
		/// During a failure the load is just _engineValue.
		/// </summary>
		public override float GetEngineLoad()
		{
			float load = _engineValue * 0.5f;

			if (Operating)
			{
				load += Mathf.Clamp01(_verticalVelocity) * 0.5f;

				if (_engineFailure)
					load = _engineValue;
			}

			return load;
		}

		/// <summary>
		/// Counts the engine as running for the whole failure, even after _engineValue has fallen
		/// to 0.
		/// </summary>
		public override bool EngineIsRunning()
		{
			if (_engineFailure)
				return true;

			return _engineValue > 0f;
		}

		private void Update()
		{
			// Clamp view
			if (Operating)
			{
				Operator.PlayerCamera.MouseLook.ClampViewToPosUpdate(OperatingPosition.forward, 90f, 0f);
			}

			_waveQuery.posX = transform.position.x;
			_waveQuery.posZ = transform.position.z;
			_underWater = transform.position.y < _waveQuery.result.height;

			if (transform.position.y < 0f)
			{
				Rigidbody.drag = 50f;
			}
			else
			{
				Rigidbody.drag = 0f;
			}

			MotorRotateControl();
			MotorVelocityContorl();
			EngineControl();
			Update_HUD();
		}

		public override bool StartOperating(IPlayer player)
		{
			if (Mathf.Approximately(_fuel, 0f))
			{
				OnOperatingFailed();
				return false;
			}

			return base.StartOperating(player);
		}

		protected override void Input()
		{
			base.Input();

			_altitudeInput = GetAltitudeInput();

			if (Operator.IsOwner)
				Operator.MultiplayerState.VehicleAltitudeInput = _altitudeInput;
		}

		public override void Move()
		{
			float forwardInput = Throttle;
			float yawInput = Steering;
			float sideInput = Steering;

			// Fuel and altitude are checked first, so a failure found now already blocks this
			// step's input.
			CheckEngineFailure();

			if (!_engineFailure)
			{
				if (!Mathf.Approximately(forwardInput, 0f))
				{
					// At full input, pitch grows 60 degrees per second and stops at 20, which it
					// reaches from level in a third of a second.
					_pitch += forwardInput * Time.fixedDeltaTime * 60f;
					_pitch = Mathf.Clamp(_pitch, -20f, 20f);

					_forwardSpeed = forwardInput * _speedForward;
				}
				else
				{
					_pitch = Mathf.Lerp(_pitch, 0f, Time.fixedDeltaTime * 3f);
					_forwardSpeed = 0f;
				}

				_yaw += yawInput * Time.fixedDeltaTime * 60f;

				if (!Mathf.Approximately(sideInput, 0f))
				{
					_roll += -sideInput * Time.fixedDeltaTime * 60f;
					_roll = Mathf.Clamp(_roll, -20f, 20f);

					_sideSpeed = sideInput * 7f;
				}
				else
				{
					// With no steering, roll eases toward a sway between -5 and 5 degrees that
					// takes 2 seconds per cycle.
					float sinWave = Mathf.PingPong(Time.time * 10f, 10f) - 5f;

					_roll = Mathf.Lerp(_roll, sinWave, Time.fixedDeltaTime * 3f);
					_sideSpeed = 0f;
				}
			}

			Rigidbody.rotation = Quaternion.Lerp(Rigidbody.rotation, Quaternion.Euler(_pitch, _yaw, _roll), Time.fixedDeltaTime * 1.5f);

			if (!Mathf.Approximately(Rigidbody.angularVelocity.magnitude, 0f))
			{
				Rigidbody.AddTorque(-Rigidbody.angularVelocity.normalized * Time.fixedDeltaTime * ANGULAR_SMOOTHING_FACTOR, ForceMode.Force);
			}

			// Every thrust is scaled by _engineValue, so a stopped engine gives none. Sideways and
			// forward speed also add upward force equal to a third of their size.
			Rigidbody.AddRelativeForce(Vector3.up * _climbRate * _verticalVelocity * _engineValue);
			Rigidbody.AddRelativeForce(Vector3.right * _sideSpeed * _engineValue);
			Rigidbody.AddForce(Vector3.up * Mathf.Abs(_sideSpeed * 0.33f) * _engineValue);
			Rigidbody.AddRelativeForce(Vector3.forward * _forwardSpeed * _engineValue);
			Rigidbody.AddForce(Vector3.up * Mathf.Abs(_forwardSpeed * 0.33f) * _engineValue);

			ClampAltitude();

			Rigidbody.drag = 2f;
			OnUsing();

			Operator.Movement.transform.position = OperatingPosition.position;
		}

		/// <summary>
		/// Below the wave surface an extra lift push is added, and above 75 the same push is
		/// subtracted. Neither push is scaled by _engineValue, and both follow the sign of
		/// _verticalVelocity.
		/// </summary>
		private void ClampAltitude()
		{
			if (_underWater)
			{
				Rigidbody.AddRelativeForce(Vector3.up * _climbRate * _verticalVelocity);
				return;
			}
			else if (Rigidbody.position.y > 75f)
			{
				Rigidbody.AddRelativeForce(-Vector3.up * _climbRate * _verticalVelocity);
			}
		}

		public override bool IsOverturned()
		{
			bool isOverWater = transform.position.y < _waveQuery.result.height - 2;

			if (base.IsOverturned() || isOverWater)
			{
				return true;
			} else
			{
				return false;
			}
		}

		public void MotorVelocityContorl()
		{
			if (!Operating)
				return;

			// This is the lift demand at which _climbRate lift cancels the weight; a 5-unit mass
			// under gravity -9.81 gives 49.05 / 75, about 0.65. The sine adds a ±0.4 bob before
			// the clamp at 1.
			float verticalVelocityErrorFix = Mathf.Abs(Rigidbody.mass * Physics.gravity.y) / _climbRate;
			float sinWave = Mathf.PingPong(Time.time * 0.75f, 0.8f) - 0.4f;

			if (_altitudeInput != 0)
			{
				// Descend lowers demand by 0.05 and ascend raises it by 0.1 on each frame, without
				// deltaTime scaling.
				if (_altitudeInput < 0)
					_verticalVelocity += _altitudeInput * 0.05f;
				else
					_verticalVelocity += _altitudeInput * 0.1f;
			}
			else
			{
				_verticalVelocity = Mathf.Lerp(_verticalVelocity, sinWave + verticalVelocityErrorFix, Time.deltaTime);
			}

			if (_verticalVelocity > 1) {
				_verticalVelocity = 1f;
			}
			else if (_verticalVelocity < -0.5f) {
				_verticalVelocity = -0.5f;
			}
		}

		/// <summary>
		/// Spins the rotors at 2000 degrees per second times _engineValue and fades the blade
		/// materials in with it. Blade 0 gets zero wobble speed and rests at -10 degrees. At 0
		/// power the blade group is hidden.
		/// </summary>
		public void MotorRotateControl()
		{
			if (_engineValue > 0)
			{
				if (!_bladesGroup.gameObject.activeSelf)
				{
					_bladesGroup.gameObject.SetActive(true);
				}
				float speed = 2000 * _engineValue * Time.deltaTime;
				
				MainMotor.transform.Rotate(0, speed, 0);
				SubMotor.transform.Rotate(0, 0, speed);
				_bladesGroup.transform.Rotate(0, speed * 0.1f, 0);
				_bladesTransRenderer.sharedMaterial.color = new Color(0f, 0f, 0f, _engineValue);
				_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", _engineValue);

				for (int i = 0; i < _blades.Length; i++) {
					_blades[i].transform.localRotation = Quaternion.Euler(new Vector3(0, Mathf.PingPong(Time.time * (35 * (i * 0.3f)), 20) - 10, 0));
				}
			} else
			{
				if (_bladesGroup.gameObject.activeSelf)
				{
					_bladesRenderer.sharedMaterial.SetFloat("_Cutoff", 0f);
					_bladesGroup.gameObject.SetActive(false);
				}
			}
		}

		private void CheckEngineFailure()
		{
			// Fuel.
			_fuel -= ((Throttle > 0) ? RUNNING_GAS_PER_HOUR : IDLE_GAS_PER_HOUR) * GameTime.DeltaTimeHour;
			if (_fuel < 0)
			{
				_fuel = 0;
				EngineFailure();
			}
			else if (transform.position.y > 50)
				EngineFailure();
			else
			{
				if (_engineFailure)
				{
					EngineFailed?.Invoke(false);
					_engineFailure = false;
				}
			}
		}

		/// <summary>
		/// The first call only raises the event. Each later call forces pitch and roll to -20 and
		/// spins yaw at 60 degrees per second.
		/// </summary>
		private void EngineFailure()
		{
			if (_engineFailure)
			{
				//시동이 꺼지고 공중에 있을 떄.
				_pitch = -20;
				_roll = -20;
				_yaw += Time.fixedDeltaTime * 60f;
			}
			else
			{
				EngineFailed?.Invoke(true);
				_engineFailure = true;
			}
		}

		//simple, engin accleless & decelerless
		public void EngineControl()
		{
			if (Operating)
			{
				if (_engineFailure)
				{
					if (_engineValue > 0)
					{
						_engineValue -= Time.deltaTime;
					}
					else
					{
						_engineValue = 0;
					}
				}
				else
				{
					if (_engineValue < 1)
					{
						_engineValue += Time.deltaTime * 0.25f;
					}
					else
					{
						_engineValue = 1;
					}
				}
			}
			else
			{
				if (_engineValue > 0)
				{
					_engineValue -= Time.deltaTime * 0.12f;
				}
				else
				{
					_engineValue = 0;
				}
			}
		}

		/// <summary>
		/// The compass eases toward a fixed world direction and keeps only its local yaw. The fuel
		/// needle spans 0 to 70 degrees, so 2 of 4 units reads 35.
		/// </summary>
		private void Update_HUD()
		{
			Vector3 compassDir = new Vector3(-60f, 0f, -20f);
			float speed = 3f;

			HUD_Compass.rotation = Quaternion.Lerp(HUD_Compass.rotation, Quaternion.LookRotation(compassDir.normalized), Time.deltaTime * speed);
			HUD_Compass.localRotation = Quaternion.Euler(new Vector3(0f, HUD_Compass.localEulerAngles.y, 0f));

			// Fuel need update.
			float fuelPer = (_fuel / FuelCapacity);
			HUD_FuelNeedle.localRotation = Quaternion.Euler(new Vector3(0f, Mathf.Lerp(0f, 70f, fuelPer), 0f));
		}

		[SerializeField]
		private Transform HUD_FuelNeedle;
		[SerializeField]
		private Transform HUD_Compass;
	}
}
