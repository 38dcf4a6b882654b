/*
 * Animates a motorboat from its movement component. The operator's Vehicle_Pose becomes 4 while
 * operating. Smoke and wake particles start and stop with operation unless the tank is empty, and
 * the FuelRanOut event stops them. While the engine runs, each use callback wiggles the rudder,
 * spins the propeller and scales particle emission with throttle.
 */
using UnityEngine;

namespace Prinelix
{
	public class MotorVehicleAnimation : VehicleAnimation<MotorVehicleMovement>
	{
		[SerializeField]
		private Transform _rudder;
		[SerializeField]
		private Transform _propeller;
		[SerializeField]
		private ParticleSystem _engineSmoke;
		[SerializeField]
		private ParticleSystem _waterWake;

		private MotorVehicleMovement _motorVehicleMovement;

		protected override void Start()
		{
			_motorVehicleMovement = VehicleMovement;
			if (_motorVehicleMovement != null)
			{
				_motorVehicleMovement.FuelRanOut += MotorVehicleMovement_FuelRanOut;
			}

			base.Start();
		}

		protected override void OnDestroy()
		{
			if (_motorVehicleMovement != null)
			{
				_motorVehicleMovement.FuelRanOut -= MotorVehicleMovement_FuelRanOut;
			}

			base.OnDestroy();
		}

		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);

			VehicleMovement.Operator.Character.SetInteger("Vehicle_Pose", active ? 4 : 0);

			// With no fuel, operating changes only the pose and leaves the particles in their
			// current state.
			if (_motorVehicleMovement.Fuel <= 0f)
				return;

			if (active)
				PlayParticles();
			else
				StopParticles();
		}

		protected override void VehicleMovement_Using()
		{
			if (_motorVehicleMovement == null)
				return;

			if (_motorVehicleMovement.EngineIsRunning())
			{
				AnimateEngine();
				AnimatePropeller();
				UpdateParticles();
			}
		}

		protected virtual void MotorVehicleMovement_FuelRanOut()
		{
			StopParticles();
		}

		private void AnimateEngine()
		{
			if (_motorVehicleMovement == null)
				return;

			// The sine runs faster at low throttle: 50 radians per second at 0 and 25 at full. Its
			// value, within ±1 degree, is added to the rudder's current angle on each call.
			float sinWave = Mathf.Sin(Time.time * 25f * (2f - VehicleMovement.Throttle));
			Vector3 eulers = _rudder.localEulerAngles;
			eulers.y += sinWave;
			_rudder.localEulerAngles = eulers;
		}

		private void AnimatePropeller()
		{
			if (_propeller != null)
			{
				// At full throttle this is 2000 degrees per second; negative throttle spins the
				// propeller backwards.
				float speed = 2000f * VehicleMovement.Throttle * Time.deltaTime;
				_propeller.transform.Rotate(0f, 0f, speed);
			}
		}

		private void PlayParticles()
		{
			_engineSmoke?.Play();
			_waterWake?.Play();
		}

		private void StopParticles()
		{
			_engineSmoke?.Stop();
			_waterWake?.Stop();
		}

		private void UpdateParticles()
		{
			if (_engineSmoke != null)
			{
				ParticleSystem.EmissionModule emission = _engineSmoke.emission;
				// Smoke follows 20 × throttle but never drops below 5 per second. Wake follows 10
				// × throttle per distance, up to 10. At throttle 0.5 the rates are 10 and 5.
				emission.rateOverTime = Mathf.Clamp(20f * VehicleMovement.Throttle, 5f, 20f);
			}

			if (_waterWake != null)
			{
				ParticleSystem.EmissionModule emission = _waterWake.emission;
				emission.rateOverDistance = Mathf.Clamp(10f * VehicleMovement.Throttle, 0f, 10f);
			}
		}
	}
}
