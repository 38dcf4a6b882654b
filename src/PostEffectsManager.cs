/*
 * Applies the player's graphics options to camera post-processing, Unity QualitySettings and
 * global shader keywords. Initialize runs once. It turns on depth and depth-normal textures for
 * the camera, looks up the PFX layer and SSAO components on it, sets fixed quality defaults, and
 * then applies the options. It also subscribes to OptionsAppliedEvent, so later option changes are
 * reapplied through LoadOptions; OnDestroy removes that listener. LoadOptions reads the components
 * stored by GetPostEffects, so it relies on Initialize having run first. Antialiasing and bloom
 * also reach a second camera returned by Prinelix.Cameras.GetPostCamera().
 */
using Prinelix;
using Prinelix.Events;
using Prinelix.PostEffects;
using Renmelia;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// To customize post process attributes on a high level.
/// </summary>
public class PostEffectsManager : MonoBehaviour, IIdleUntilInitialized
{
    /// <summary>
    /// Camera whose depth texture modes are set and from which the PFX layer and SSAO components
    /// are fetched.
    /// </summary>
    [SerializeField]
    private Camera _camera;

    /// <summary>
    /// Serialized, but GetPostEffects overwrites it with the component found on _camera.
    /// </summary>
    [SerializeField]
    private PrinelixPfxLayer _pfxLayer;

    /// <summary>
    /// SSAO component on _camera; SetAmbientOcclusion does nothing when it was not found.
    /// </summary>
    private SSAOPro _ambientOcclusionEffect;
    /// <summary>
    /// Set at the start of Initialize so repeated calls return early and the event listener is
    /// added only once.
    /// </summary>
    private bool _initialized;

    public bool IsInitialized { get { return _initialized; } }

    // --------------------------- PUBLIC METHODS

    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }

        _initialized = true;

        // The plain assignment replaces any earlier mode, and the OR that follows adds depth
        // normals, leaving both Depth and DepthNormals set.
        _camera.depthTextureMode = DepthTextureMode.Depth;
        _camera.depthTextureMode |= DepthTextureMode.DepthNormals;

        // Order matters: components must be found before LoadOptions uses _pfxLayer and
        // _ambientOcclusionEffect, and the defaults do not depend on the options.
        GetPostEffects();
        SetDefaultQualitySettings();
        LoadOptions();

        // Subscribed after the first load, so every later OptionsAppliedEvent reapplies the
        // current options.
        EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
    }

    // --------------------------- UNITY EVENTS

    void OnDestroy()
    {
        // Stops the event manager from calling back into this destroyed component.
        EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
    }

    // --------------------------- EVENT LISTENERS

    void EventManager_OptionsApplied(OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    // --------------------------- PRIVATE METHODS

    void GetPostEffects()
    {
        // Takes the layer from the camera itself, replacing any value assigned in the Inspector.
        _pfxLayer = _camera.GetComponent<PrinelixPfxLayer>();

        if (!_pfxLayer)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects:: No PostProcessLayer component found.", this);
        }
        _ambientOcclusionEffect = _camera.GetComponent<SSAOPro>();

        if (!_ambientOcclusionEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects:: ", this);
        }        
    }

    /// <summary>
    /// Fixed settings that the options never touch. antiAliasing 0 turns off Unity's MSAA, which
    /// leaves antialiasing to the post-process layers chosen in SetAntialiasing. lodBias 2 keeps
    /// detailed LODs to twice the usual distance, and maximumLODLevel 0 allows the highest-detail
    /// LOD.
    /// </summary>
    void SetDefaultQualitySettings()
    {
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        QualitySettings.antiAliasing = 0;
        QualitySettings.realtimeReflectionProbes = true;
        QualitySettings.billboardsFaceCameraPosition = true;
        QualitySettings.skinWeights = SkinWeights.TwoBones;
        QualitySettings.lodBias = 2;
        QualitySettings.maximumLODLevel = 0;
        QualitySettings.particleRaycastBudget = 1024;
    }

    /// <summary>
    /// Public so it can be called directly as well as from the event. Frame rate and VSync are left
    /// alone while a level is loading; every other setting is applied each time.
    /// </summary>
    public void LoadOptions()
    {
        if (!LevelLoader.IsLoading())
        {
            GraphicsUtilities.SetFixedFrameRate(Options.GraphicsSettings.FixedFrameRate);
            GraphicsUtilities.SetVSync(Options.GraphicsSettings.VerticalSync);
        }

        SetHighlighting(Options.GeneralSettings.ShowHighlighting);
        SetColorProfile(Options.GraphicsSettings.ColorMode);
        SetAmbientOcclusion(Options.GraphicsSettings.AmbientOcclusion);
        SetDrawDistance(Options.GraphicsSettings.DrawDistance);
        SetTextureQuality(Options.GraphicsSettings.TextureQuality);
        SetShadowQuality(Options.GraphicsSettings.ShadowQuality);
        SetShaderQuality(Options.GraphicsSettings.ShaderQuality);
        SetAntialiasing(Options.GraphicsSettings.Antialiasing);
        SetMotionBlur(Options.GraphicsSettings.MotionBlur);
        SetBloom(Options.GraphicsSettings.Bloom);
        SetLensEffects(Options.GraphicsSettings.LensEffects);
        SetCaustics(Options.GraphicsSettings.Caustics);
    }

    /// <summary>
    /// Looks up the HighlighterSettings entry in the PFX layer's profile; Override both sets the
    /// value and marks it as overriding the profile default.
    /// </summary>
    private void SetHighlighting(Quality_OFF_ON enabled)
    {
        HighlighterSettings highlighting;
        if (!_pfxLayer.Profile.TryGetSettings(out highlighting))
        {
            Debug.LogError("PostEffectsManager::SetHighlighting:: No Highlighting effect found!");
            return;
        }

        highlighting.enabled.Override(enabled == Quality_OFF_ON.ON);
    }

    void SetColorProfile(Quality_ColorMode colorMode)
    {
    }

    void SetDrawDistance(Quality_DrawDistance drawDistance)
    {
    }

    /// <summary>
    /// Example: LOW sets masterTextureLimit to 1, which skips the top mip so textures render at
    /// half resolution; every other quality uses 0, the full resolution.
    /// </summary>
    void SetTextureQuality(Quality_Textures textureQuality)
    {
        if (textureQuality == Quality_Textures.LOW)
        {
            QualitySettings.masterTextureLimit = 1;
            return;
        }

        QualitySettings.masterTextureLimit = 0;
    }

    /// <summary>
    /// Each case enables one translucency keyword and disables the other, so shaders never see
    /// both. Enum values without a case leave every setting unchanged.
    /// </summary>
    void SetShadowQuality(Quality_Shadows shadowQuality)
    {
        switch (shadowQuality)
        {
            case Quality_Shadows.OFF:
                Shader.EnableKeyword("PRINELIX_TRANSLUCENCY_OFF");
                Shader.DisableKeyword("PRINELIX_TRANSLUCENCY_ON");
                // OFF uses zero cascades and zero shadow distance, so no shadows are rendered.
                QualitySettings.shadowCascades = 0;
                QualitySettings.shadowDistance = 0;
                QualitySettings.shadowProjection = ShadowProjection.CloseFit;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                break;

            case Quality_Shadows.LOW:
                Shader.EnableKeyword("PRINELIX_TRANSLUCENCY_ON");
                Shader.DisableKeyword("PRINELIX_TRANSLUCENCY_OFF");
                // LOW sets no split ratio, so it keeps whatever shadowCascade2Split was set
                // before.
                QualitySettings.shadowCascades = 2;
                QualitySettings.shadowDistance = 300;
                QualitySettings.shadowProjection = ShadowProjection.CloseFit;
                QualitySettings.shadowResolution = ShadowResolution.Low;
                break;

            case Quality_Shadows.MEDIUM:
                Shader.EnableKeyword("PRINELIX_TRANSLUCENCY_ON");
                Shader.DisableKeyword("PRINELIX_TRANSLUCENCY_OFF");
                QualitySettings.shadowCascades = 2;
                QualitySettings.shadowDistance = 300;
                // With a distance of 300, the first cascade covers 0 to 60 units and the second
                // covers 60 to 300.
                QualitySettings.shadowCascade2Split = 0.2f;
                QualitySettings.shadowProjection = ShadowProjection.CloseFit;
                QualitySettings.shadowResolution = ShadowResolution.Medium;
                break;

            case Quality_Shadows.HIGH:
                Shader.EnableKeyword("PRINELIX_TRANSLUCENCY_ON");
                Shader.DisableKeyword("PRINELIX_TRANSLUCENCY_OFF");
                QualitySettings.shadowCascades = 4;
                QualitySettings.shadowDistance = 300;
                // The splits are fractions of 300, so the cascade boundaries fall at 15, 36 and
                // 111 units.
                QualitySettings.shadowCascade4Split = new Vector3(0.05f, 0.12f, 0.37f);
                QualitySettings.shadowProjection = ShadowProjection.StableFit;
                QualitySettings.shadowResolution = ShadowResolution.High;
                break;

            case Quality_Shadows.ULTRA:
                Shader.EnableKeyword("PRINELIX_TRANSLUCENCY_ON");
                Shader.DisableKeyword("PRINELIX_TRANSLUCENCY_OFF");
                QualitySettings.shadowCascades = 4;
                QualitySettings.shadowDistance = 300;
                // ULTRA packs the near cascades tighter, with boundaries at 10.5, 21 and 51 units
                // out of 300, for sharper close shadows.
                QualitySettings.shadowCascade4Split = new Vector3(0.035f, 0.07f, 0.17f);
                QualitySettings.shadowProjection = ShadowProjection.StableFit;
                QualitySettings.shadowResolution = ShadowResolution.VeryHigh;
                break;
        }
    }

    /// <summary>
    /// The keyword chosen depends on Options.GraphicsSettings.Preset. The laptop preset gets
    /// SHADER_QUALITY_LAPTOP and every other preset gets SHADER_QUALITY_HIGH, with the remaining
    /// four keywords disabled in both branches.
    /// </summary>
    void SetShaderQuality(Quality_LOW_ULTRA shaders)
    {
        if (Options.GraphicsSettings.Preset == Quality_Preset.LAPTOP)
        {
            Shader.EnableKeyword("SHADER_QUALITY_LAPTOP");
            Shader.DisableKeyword("SHADER_QUALITY_LOW");
            Shader.DisableKeyword("SHADER_QUALITY_MEDIUM");
            Shader.DisableKeyword("SHADER_QUALITY_HIGH");
            Shader.DisableKeyword("SHADER_QUALITY_ULTRA");
        }
        else
        {
            Shader.EnableKeyword("SHADER_QUALITY_HIGH");
            Shader.DisableKeyword("SHADER_QUALITY_LAPTOP");
            Shader.DisableKeyword("SHADER_QUALITY_LOW");
            Shader.DisableKeyword("SHADER_QUALITY_MEDIUM");
            Shader.DisableKeyword("SHADER_QUALITY_ULTRA");
        }
    }

    /// <summary>
    /// FXAA and SMAA run on the post camera's layer and TAA runs on this camera's layer. In each
    /// case the other layer is set to None, so at most one layer applies antialiasing.
    /// </summary>
    private void SetAntialiasing(Quality_Antialiasing antialiasing)
    {
        if (_pfxLayer == null)
        {
            return;
        }

        // Fetched on every call, so it follows whichever camera Prinelix.Cameras reports as the
        // post camera at that moment.
        PrinelixPfxLayer renderImagePfx = Prinelix.Cameras.GetPostCamera().GetComponent<PrinelixPfxLayer>();

        switch (antialiasing)
        {
            case Quality_Antialiasing.FXAA:
                renderImagePfx.AntialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                _pfxLayer.AntialiasingMode = PostProcessLayer.Antialiasing.None;
                break;

            case Quality_Antialiasing.SMAA:
                renderImagePfx.AntialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                _pfxLayer.AntialiasingMode = PostProcessLayer.Antialiasing.None;
                break;

            case Quality_Antialiasing.TXAA:
                renderImagePfx.AntialiasingMode = PostProcessLayer.Antialiasing.None;
                _pfxLayer.AntialiasingMode = PostProcessLayer.Antialiasing.TemporalAntialiasing;
                break;

            case Quality_Antialiasing.OFF:
                renderImagePfx.AntialiasingMode = PostProcessLayer.Antialiasing.None;
                _pfxLayer.AntialiasingMode = PostProcessLayer.Antialiasing.None;
                break;
        }
    }

    /// <summary>
    /// LOW renders at half resolution (Downsampling 2) with very few samples. MEDIUM and HIGH
    /// render at full resolution, and HIGH adds more samples and bilateral blur. OFF disables the
    /// component instead of tuning it.
    /// </summary>
    private void SetAmbientOcclusion(Quality_AmbientOcclusion ambientOcclusion)
    {
        if (!_ambientOcclusionEffect)
        {
            return;
        }

        switch (ambientOcclusion)
        {
            case Quality_AmbientOcclusion.LOW:
                _ambientOcclusionEffect.enabled = true;
                _ambientOcclusionEffect.Downsampling = 2;
                _ambientOcclusionEffect.Samples = SSAOPro.SampleCount.VeryLow;
                _ambientOcclusionEffect.Blur = SSAOPro.BlurMode.Gaussian;
                break;

            case Quality_AmbientOcclusion.MEDIUM:
                _ambientOcclusionEffect.enabled = true;
                _ambientOcclusionEffect.Downsampling = 1;
                _ambientOcclusionEffect.Samples = SSAOPro.SampleCount.Low;
                _ambientOcclusionEffect.Blur = SSAOPro.BlurMode.Gaussian;
                break;

            case Quality_AmbientOcclusion.HIGH:
                _ambientOcclusionEffect.enabled = true;
                _ambientOcclusionEffect.Downsampling = 1;
                _ambientOcclusionEffect.Samples = SSAOPro.SampleCount.Medium;
                _ambientOcclusionEffect.Blur = SSAOPro.BlurMode.HighQualityBilateral;
                break;

            case Quality_AmbientOcclusion.OFF:
                _ambientOcclusionEffect.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Local co-op forces motion blur off regardless of the player's option; otherwise the ON or
    /// OFF option is applied through Override.
    /// </summary>
    void SetMotionBlur(Quality_MotionBlur motionBlur)
    {
        if (_pfxLayer == null)
        {
            return;
        }

        MotionBlur motionBlurEffect;

        if (!_pfxLayer.Profile.TryGetSettings(out motionBlurEffect))
        {
            Debug.LogError("PostEffectsManager::SetMotionBlur:: No Motion Blur effect found!");
            return;
        }

        if (MPExtensions.IsLocalCoop(Game.Mode))
        {
            motionBlurEffect.enabled.Override(false);
            return;
        }
      
        switch (motionBlur)
        {
            case Quality_MotionBlur.ON:
                motionBlurEffect.enabled.Override(true);
                break;
            case Quality_MotionBlur.OFF:
                motionBlurEffect.enabled.Override(false);
                break;
        }
    }

    /// <summary>
    /// Bloom lives on the post camera. Nothing changes if that camera has no bloom component, and
    /// otherwise the component is enabled only for ON.
    /// </summary>
    void SetBloom(Quality_Bloom bloom)
    {
        SENaturalBloomAndDirtyLens renderImageBloom = Prinelix.Cameras.GetPostCamera().GetComponent<SENaturalBloomAndDirtyLens>();
        if (renderImageBloom != null)
        {
            renderImageBloom.enabled = bloom == Quality_Bloom.ON;
        }
    }

    void SetLensEffects(Quality_OFF_ON lensEffects)
    {
        if (Prinelix.Game.State == GameState.INTRO)
        {
            lensEffects = Quality_OFF_ON.OFF;
        }
    }

    /// <summary>
    /// Passes true for ON and false for anything else to the CetoSettings singleton.
    /// </summary>
    void SetCaustics(Quality_Caustics caustics)
    {
        Prinelix.Singleton<Prinelix.CetoSettings>.Instance.SetCaustics(caustics == Quality_Caustics.ON);
    }
}
