/*
 * Makes a flare gun fire one flare per use while durability remains, so durability acts as the
 * ammunition count. Use starts a coroutine that spends a point, launches the projectile from the
 * owner's camera and swings the barrel from -30 to 40 degrees, then back again if shots remain.
 * Hold snaps the barrel to 40 degrees and, when loaded, tweens it to -30. All of these animations
 * are LeanTween tweens on this game object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Renmelia;
using Prinelix.Utilities;
using Prinelix.VFX;
using Prinelix.Serialization.Json;
using Prinelix.Logging;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace Prinelix
{
	public class InteractiveObject_FLAREGUN : InteractiveObject
	{
		#region Variables

		[SerializeField]
		private Transform _barrel;

		[SerializeField]
		private GameObject _flareProjectile;

		[SerializeField]
		[HideInInspector]
		private UnityEvent _onUseEmpty;

		#endregion //Variables

		#region InteractiveObject

		public override void Use()
		{
			if (DurabilityPoints > 0)
			{
				StartCoroutine(ShootProjectile());

				base.Use();

				return;
			}

			// With no durability left, only the empty-use event fires.
			_onUseEmpty?.Invoke();
		}

		public override void Hold(bool holding)
		{
			base.Hold(holding);

			if (holding && _barrel)
			{
				// Cancels any running barrel tween on this object so that it does not fight the
				// snap to 40 degrees below.
				LeanTween.cancel(gameObject);

				_barrel.localRotation = Quaternion.Euler(new Vector3(40f, 0f, 0f));

				if (DurabilityPoints > 0)
				{
					LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 1f)
						.setEase(LeanTweenType.easeInOutQuad);
				}
			}
		}

		#endregion //InteractiveObject

		#region Private Functions

		private IEnumerator ShootProjectile()
		{
			// The coroutine runs synchronously up to its first yield, so this decrement happens
			// within Use and a second Use sees the updated count.
			DurabilityPoints--;

			Camera camera = Owner.PlayerCamera.Camera;

			GameObject projectile = Instantiate(_flareProjectile, camera.transform.position, Quaternion.identity);
			projectile.transform.position = camera.transform.position;
			projectile.transform.rotation = Quaternion.LookRotation(camera.transform.forward);
			// Launches the flare at 50 units per second along the camera's forward direction.
			projectile.GetComponent<Rigidbody>().velocity = projectile.transform.forward * 50f;

			LeanTween.value(gameObject, AnimateBarrel, -30f, 40f, 0.5f)
				.setEase(LeanTweenType.easeInOutQuad);

			yield return new WaitForSeconds(1f);

			// After one second, the barrel swings back only when another shot remains.
			if (DurabilityPoints > 0)
			{
				LeanTween.value(gameObject, AnimateBarrel, 40f, -30f, 0.5f)
					.setEase(LeanTweenType.easeInOutQuad);
			}
		}

		private void AnimateBarrel(float rotation)
		{
			_barrel.localRotation = Quaternion.Euler(rotation * new Vector3(1f, 0f, 0f));
		}

		#endregion //Private Functions
	}
}
