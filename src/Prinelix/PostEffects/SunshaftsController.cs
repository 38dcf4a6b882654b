/*
 * Switches between the sun and moon sunshafts in the camera's profile, depending on whether the
 * atmosphere reports daytime. It syncs once when enabled and again on every SunsetEvent, in edit
 * mode as well as play mode.
 */
using UnityEngine;

namespace Prinelix.PostEffects
{
	[ExecuteInEditMode]
	public class SunshaftsController : MonoBehaviour
	{
		[SerializeField] private Camera _camera;
		private SunshaftsSettings _sunEffect;
		private Sunshafts2Settings _moonEffect;

		private void OnEnable()
		{
            var profile = _camera.GetComponent<PrinelixPfxLayer>().Profile;
            if (profile == null || !profile.TryGetSettings<SunshaftsSettings>(out _sunEffect) || !profile.TryGetSettings(out _moonEffect))
			{
                // If either settings type is missing, it returns without subscribing, so the
                // handler never runs with unset fields.
                return;
            }

            if (Singleton<Atmosphere>.Instance != null)
            {
                Singleton<Atmosphere>.Instance.SunsetEvent += Atmosphere_SunsetEvent;
                Atmosphere_SunsetEvent();
            }
        }

        private void OnDisable() 
        {
            if (Singleton<Atmosphere>.Instance != null)
            {
                Singleton<Atmosphere>.Instance.SunsetEvent -= Atmosphere_SunsetEvent;
            }
		}

        private void Atmosphere_SunsetEvent()
        {
            var isDaytime = Singleton<Atmosphere>.Instance.DayTime;
            _sunEffect.enabled.Override(isDaytime);
            _moonEffect.enabled.Override(!isDaytime);
        }
	}
}
