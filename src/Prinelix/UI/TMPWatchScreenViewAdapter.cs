/*
 * Controls the physical watch model: which of two body meshes is shown, where the screen sits on
 * it, what texture the screen displays and how bright the backlight is. WatchScreenViewAdapter
 * implements the abstract contract. NullWatchScreenViewAdapterBase is a shared instance whose
 * methods only log errors. SetWatchMesh must run before SetBacklight has any effect, because it
 * chooses the renderer that the backlight edits.
 */
using UnityEngine;

using Prinelix.Utilities;

namespace Prinelix.UI
{
	public abstract class WatchScreenViewAdapterBase : ViewAdapterBase
	{
        public abstract void SetWatchTexture(Texture texture);
        public abstract void SetWatchMesh(int type);
        public abstract void SetBacklight(bool enabled);
	}

    public class WatchScreenViewAdapter : WatchScreenViewAdapterBase
    {
        [SerializeField]
        Renderer _watchScreenRenderer;

        /// <summary>
        /// Set only by SetWatchMesh and not serialized.
        /// </summary>
        Renderer _watchRenderer;

        [SerializeField]
        Renderer _watchRendererMale;

        [SerializeField]
        Renderer _watchRendererFemale;

        [SerializeField]
        Transform _watchMaleScreenPos;

        [SerializeField]
        Transform _watchFemaleScreenPos;

        [SerializeField]
        Light _light;

        public override void SetWatchMesh(int type)
        {
            // 0 selects the male mesh and screen anchor; any other value selects the female ones.
            if (type == 0)
            {
                _watchRenderer = _watchRendererMale;
                _watchRendererMale.enabled = true;
                _watchRendererFemale.enabled = false;

                _watchScreenRenderer.transform.position = _watchMaleScreenPos.position;
            }
            else
            {
                _watchRenderer = _watchRendererFemale;
                _watchRendererFemale.enabled = true;
                _watchRendererMale.enabled = false;

                _watchScreenRenderer.transform.position = _watchFemaleScreenPos.position;
            }
        }

        public override void SetWatchTexture(Texture texture)
        {
            // Renderer.material gives this renderer its own copy of the material, so the texture
            // change does not affect other renderers.
            _watchScreenRenderer.material.mainTexture = texture;
        }

        public override void SetBacklight(bool enabled)
        {
			if (_watchRenderer == null)
			{
				return;
			}

            // On uses light intensity 1.0 and emission gray 0.5 (a Lerp from black to white); off
            // uses 0.3 and 0.2.
            _light.intensity = enabled ? 1.0f : 0.3f;

            for (int i = 0; i < _watchRenderer.sharedMaterials.Length; i++)
            {
                // sharedMaterials edits the shared material assets, so every renderer that uses
                // them changes too.
                _watchRenderer.sharedMaterials[i].EnableKeyword("_EMISSION");
                _watchRenderer.sharedMaterials[i].SetColor("_EmissionColor", enabled ? Color.Lerp(Color.black, Color.white, 0.5f) : Color.Lerp(Color.black, Color.white, 0.2f));
            }
        }
    }

	public class NullWatchScreenViewAdapterBase : WatchScreenViewAdapterBase
	{
		static readonly NullWatchScreenViewAdapterBase _Instance = new NullWatchScreenViewAdapterBase();

        public static NullWatchScreenViewAdapterBase Instance
        {
            get { return _Instance; }
        }

        public override void SetWatchTexture(Texture texture)
		{
			Debug.LogError("NullWatchScreenViewAdapterBase::SetWatchTexture:: Not implemented!");
		}

        public override void SetWatchMesh(int type)
		{
			Debug.LogError("NullWatchScreenViewAdapterBase::SetWatchMesh:: Not implemented!");
		}

        public override void SetBacklight(bool enabled)
		{
			Debug.LogError("NullWatchScreenViewAdapterBase::SetBacklight:: Not implemented!");
		}
	}
}
