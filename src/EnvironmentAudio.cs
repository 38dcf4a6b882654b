/*
 * Sets the volume of two ocean ambience sources every frame from the height of the active camera.
 * It also switches their low-pass filters on and off when the local player's camera reports
 * entering or leaving water. Start sets priorities and filter settings, then waits until the level
 * loader reports playable. Outside the main menu it subscribes to the underwater toggle, and
 * finally it sets _update. Until then, Update holds both sources at zero volume. OnDestroy removes
 * the subscription if the player camera still exists.
 */
using System.Collections;
using UnityEngine;
using Prinelix;

public class EnvironmentAudio : MonoBehaviour
{
    [SerializeField]
    private AudioSource _oceanCalm;
    [SerializeField]
    private AudioSource _oceanDeep;

    private AudioLowPassFilter _oceanLowPass;
    private AudioLowPassFilter _oceanDeepLowPass;

    /// <summary>
    /// Set only as the last step of Start, so any frame before loading finishes keeps both sources
    /// muted.
    /// </summary>
    private bool _update = false;

    IEnumerator Start()
    {
        _oceanCalm.priority = 64;
        // The filter is looked up on the source's own GameObject, so each source needs its own
        // AudioLowPassFilter.
        _oceanLowPass = _oceanCalm.GetComponent<AudioLowPassFilter>();
        _oceanLowPass.lowpassResonanceQ = 2.0f;
        _oceanLowPass.cutoffFrequency = 250.0f;

        _oceanDeep.priority = 64;
        _oceanDeepLowPass = _oceanDeep.GetComponent<AudioLowPassFilter>();
        _oceanDeepLowPass.lowpassResonanceQ = 2.0f;
        // The deep layer is cut at 80 Hz against 250 Hz for the calm layer, which leaves it only
        // the lowest rumble when filtered.
        _oceanDeepLowPass.cutoffFrequency = 80.0f;

        // Wait till the game has been loaded
        while (!LevelLoader.IsPlayable())
        {
            // Yielding null resumes the check on the next frame.
            yield return null;
        }

        // Subscribe to player camera events (it's null on main menu)
        if (Game.State != GameState.MAIN_MENU)
        {
            PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater += Cameras_ToggleUnderwater;
        }

        _update = true;
    }

    void OnDestroy()
    {
        // Both links are checked because the player or its camera may already be gone when this
        // object is destroyed.
        if (PlayerRegistry.LocalPlayer != null && PlayerRegistry.LocalPlayer.PlayerCamera != null)
        {
            PlayerRegistry.LocalPlayer.PlayerCamera.ToggleUnderwater -= Cameras_ToggleUnderwater;
        }
    }

    /// <summary>
    /// Both filters follow the flag together: they are enabled only while underwater.
    /// </summary>
    private void Cameras_ToggleUnderwater(bool underwater)
    {
        if (underwater)
        {
            _oceanLowPass.enabled = true;
            _oceanDeepLowPass.enabled = true;
        }
        else
        {
            _oceanLowPass.enabled = false;
            _oceanDeepLowPass.enabled = false;
        }
    }

    void Update()
    {
        if (!_update)
        {
            _oceanCalm.volume = 0f;
            _oceanDeep.volume = 0f;
            return;
        }

        float height;

        // Main menu
        if (Game.State == GameState.MAIN_MENU)
        {
            height = Camera.main.transform.position.y;

            // At height 5, calm is (1 - 0.5) * 0.5 = 0.25 and silent from height 10. Deep is (1 -
            // 0.075) * 0.1 ≈ 0.09 and fades out near height 66.7.
            _oceanCalm.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(height * 0.1f)) * 0.5f;
            _oceanDeep.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(height * 0.015f)) * 0.1f;

            return;
        }

        // With no local player, the volumes keep whatever was last set.
        if (PlayerRegistry.LocalPlayer == null)
        {
            return;
        }

        height = PlayerRegistry.LocalPlayer.PlayerCamera.Camera.transform.position.y;

        // Underwater
        if (Cameras.IsUnderwater(PlayerRegistry.LocalPlayer.PlayerCamera.Camera.transform))
        {
            // The height is negated, so deeper means quieter. At -4, calm is (1 - 0.2) * 0.5 = 0.4
            // and deep is (1 - 0.4) * 0.5 = 0.3. Calm is silent at -20 and deep at -10.
            _oceanCalm.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(-height * 0.05f)) * 0.5f;
            _oceanDeep.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(-height * 0.1f)) * 0.5f;
        }
        // Above water
        else
        {
            _oceanCalm.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(height * 0.1f)) * 0.5f;
            _oceanDeep.volume = Mathf.Clamp01(1.0f - Mathf.Clamp01(height * 0.015f)) * 0.1f;
        }
    }
}
