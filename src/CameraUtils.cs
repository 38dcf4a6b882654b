/*
 * Destroys each serialized component through BravaNia.Destroy. If a PrinelixPfxLayer sits on the
 * same object, it then overrides motion blur and highlighter settings in that layer's profile to
 * disabled. Settings missing from the profile are skipped.
 */
using Prinelix.PostEffects;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class CameraUtils : MonoBehaviour
{
	[SerializeField]
	private Component[] _components;

	public void RemoveComponents()
	{
		Component[] components = _components;
		for (int i = 0; i < components.Length; i++)
		{
			BravaNia.Destroy(components[i]);
		}
		PrinelixPfxLayer component = GetComponent<PrinelixPfxLayer>();
		if (!(component == null))
		{
			if (component.Profile.TryGetSettings<MotionBlur>(out var outSetting))
			{
				outSetting.enabled.Override(false);
			}
			if (component.Profile.TryGetSettings<HighlighterSettings>(out var outSetting2))
			{
				outSetting2.enabled.Override(false);
			}
		}
	}
}
