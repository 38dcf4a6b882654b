/*
 * Adds a second sunshafts settings type with its own menu entry, reusing the existing fields and
 * renderer unchanged.
 */
using System;
using UnityEngine.Rendering.PostProcessing;

namespace Prinelix.PostEffects
{
	[Serializable]
	[PostProcess(typeof(SunshaftsEffect2), PostProcessEvent.BeforeStack, "Unity/Legacy/Sunshafts 2", true)]
	public class Sunshafts2Settings : SunshaftsSettings
	{
	}

	public class SunshaftsEffect2 : SunshaftsEffect
	{
	}
}
