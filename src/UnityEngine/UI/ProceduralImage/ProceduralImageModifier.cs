/*
 * Abstract base for components that change a ProceduralImage on the same GameObject: Awake caches
 * that image, and each subclass applies its change through Modify on the hash passed by reference.
 */
using UnityEngine;

namespace UnityEngine.UI.ProceduralImage
{
	[AddComponentMenu("Layout/Extensions/Procedural Image Modifier")]
	[RequireComponent(typeof(ProceduralImage))]
	public abstract class ProceduralImageModifier : MonoBehaviour
	{
		protected ProceduralImage Image { get; private set; }

		protected virtual void Awake()
		{
			Image = GetComponent<ProceduralImage>();
		}

		public abstract void Modify(ref ModifierHash hash);
	}
}
