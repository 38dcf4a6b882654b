/*
 * Drives helicopter visuals from its movement component. The EngineFailed event switches a warning
 * light on or off, and leaving operation turns the light off. The operator character's
 * Vehicle_Pose animator integer becomes 2 while operating and 0 afterwards.
 */
using UnityEngine;

namespace Prinelix
{
	public class HelicopterVehicleAnimation : VehicleAnimation<HelicopterVehicleMovement>
	{
		[SerializeField]
		private Light _warningLight;

		protected override void Start()
		{
			base.Start();

			if (VehicleMovement != null)
			{
				VehicleMovement.EngineFailed += VehicleMovement_EngineFailed;
			}
		}

		protected override void OnDestroy()
		{
			if (VehicleMovement != null)
			{
				VehicleMovement.EngineFailed -= VehicleMovement_EngineFailed;
			}

			base.OnDestroy();
		}

		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);

			if (!active)
				_warningLight.enabled = false;

			VehicleMovement.Operator.Character.SetInteger("Vehicle_Pose", active ? 2 : 0);
		}

		private void VehicleMovement_EngineFailed(bool failed)
		{
			_warningLight.enabled = failed;
		}
	}
}
