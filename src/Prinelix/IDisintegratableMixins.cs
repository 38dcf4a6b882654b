/*
 * Fades an IDisintegratable out over three seconds and then destroys it. Disintegrate flags the
 * object, moves its hierarchy to the ignore-raycast layer and starts a MEC coroutine. Each frame,
 * that coroutine pushes a 0-to-1 fade value into every material of every renderer, and when the
 * time is up it calls Destroy.
 */
using Prinelix.Utilities;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
	public static class IDisintegratableMixins
	{
		private const float DISINTEGRATE_TIME = 3;

		public static void Disintegrate(this IDisintegratable disintegratable)
		{
         disintegratable.Disintegrating = true;

         // Reflect on the fact that shaders for disintegratables doesn't account for bullet logic.
         // If a bullet hits a disintegrating object, it should pass through.
         disintegratable.transform.SetLayerRecursively(Layers.IGNORE_RAYCAST);

         Timing.RunCoroutine(Disintegrate_Sequence(disintegratable));
		}

		private static IEnumerator<float> Disintegrate_Sequence(IDisintegratable disintegratable)
		{
			float timer = 0.0f;
			float rate = 1.0f / DISINTEGRATE_TIME;
			while (timer < DISINTEGRATE_TIME)
			{
				timer += Time.deltaTime;
				// The clamp keeps the last frame at exactly 1 even when the timer overshoots; for
				// example, timer 3.02 times rate 1/3 gives 1.007, which is clamped to 1.
				Stipple(disintegratable, Mathf.Clamp01(timer * rate));
				yield return 0f;
			}

         disintegratable.transform.CheckForProjectilesInChildren();
			disintegratable.Destroy();
		}

		private static void Stipple(IDisintegratable disintegratable, float value)
		{
			for (int i = 0; i < disintegratable.renderers.Length; i++)
			{
				for (int j = 0; j < disintegratable.renderers[i].materials.Length; j++)
				{
					disintegratable.renderers[i].materials[j].SetFloat("Prinelix_LODFade", value);
				}
			}
		}
	}
}
