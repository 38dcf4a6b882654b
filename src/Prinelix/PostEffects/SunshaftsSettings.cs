/*
 * Declares the sunshafts settings and their defaults; the matching renderer is registered through
 * the PostProcess attribute.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	[Serializable]
	[PostProcess(typeof(SunshaftsEffect), PostProcessEvent.BeforeStack, "Unity/Legacy/Sunshafts", true)]
	public class SunshaftsSettings : PostProcessEffectSettings
	{
		public IntParameter Downsampling = new IntParameter { value = 1 };

		/// <summary>
		/// Range only bounds the inspector slider; values set from code are not limited by it.
		/// </summary>
		[Range(1, 4)]
		public IntParameter BlurIterations = new IntParameter { value = 2 };

		public FloatParameter BlurRadius = new FloatParameter { value = 2.5f };

		public FloatParameter DistanceFalloff = new FloatParameter { value = 0.75f };

		public FloatParameter Intensity = new FloatParameter { value = 1.15f };
	}
}
