// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): layers, profiles, effect settings and their parameters are held; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public enum PostProcessEvent
    {
        BeforeTransparent = 0,
        BeforeStack = 1,
        AfterStack = 2,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class PostProcessAttribute : Attribute
    {
        public readonly Type renderer;
        public readonly PostProcessEvent eventType;
        public readonly string menuItem;
        public readonly bool allowInSceneView;

        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
        {
            this.renderer = renderer;
            this.eventType = eventType;
            this.menuItem = menuItem;
            this.allowInSceneView = allowInSceneView;
        }
    }

    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing
        {
            None,
            FastApproximateAntialiasing,
            SubpixelMorphologicalAntialiasing,
            TemporalAntialiasing,
        }

        public Antialiasing antialiasingMode = Antialiasing.None;
    }

    public abstract class ParameterOverride
    {
        public bool overrideState;
    }

    // A setting's value and whether the profile overrides it; reads as its value.
    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride() : this(default(T), false) { }

        public ParameterOverride(T value) : this(value, false) { }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public static implicit operator T(ParameterOverride<T> prop)
        {
            return prop.value;
        }
    }

    [Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
    [Serializable] public sealed class IntParameter : ParameterOverride<int> { }
    [Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }
    [Serializable] public sealed class TextureParameter : ParameterOverride<Texture> { }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        /// <summary>
        /// Post Processing v2 starts this parameter with overrideState set to true as well as value
        /// false. Here only value is set, so overrideState starts false.
        /// </summary>
        public BoolParameter enabled = new BoolParameter { value = false };
    }

    [Serializable]
    public sealed class MotionBlur : PostProcessEffectSettings
    {
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        // The settings of exactly this type, if the profile has them.
        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings setting in settings)
            {
                if (setting != null && setting.GetType() == typeof(T))
                {
                    outSetting = (T)setting;
                    return true;
                }
            }
            outSetting = null;
            return false;
        }
    }

    public sealed class PropertySheet
    {
        internal PropertySheet(Material material)
        {
            this.material = material;
        }

        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
        public Material material { get; }
    }

    public sealed class PropertySheetFactory
    {
        private readonly Dictionary<Shader, PropertySheet> _sheets = new Dictionary<Shader, PropertySheet>();
        private PropertySheet _noShaderSheet;

        // One sheet per shader, kept for reuse (a shader the stand-in could not find gets one too).
        public PropertySheet Get(Shader shader)
        {
            // A null shader gets one shared sheet whose material is null. Post Processing v2
            // instead throws an ArgumentException for a null shader.
            if (shader == null) return _noShaderSheet ??= new PropertySheet(null);
            if (!_sheets.TryGetValue(shader, out PropertySheet sheet))
            {
                sheet = new PropertySheet(new Material(shader));
                _sheets.Add(shader, sheet);
            }
            return sheet;
        }
    }

    public sealed class PostProcessRenderContext
    {
        public CommandBuffer command { get; set; }
        public RenderTargetIdentifier source { get; set; }
        public RenderTargetIdentifier destination { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public PropertySheetFactory propertySheets { get; set; } = new PropertySheetFactory();
    }

    public abstract class PostProcessEffectRenderer<T> where T : PostProcessEffectSettings
    {
        public T settings { get; internal set; }

        public abstract void Render(PostProcessRenderContext context);
    }

    public static class RuntimeUtilities
    {
        // No renderer: the blits are not recorded.
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination)
        {
        }

        /// <summary>
        /// Like the overload above, this records nothing. In Post Processing v2 it binds source as
        /// the main texture, sets destination as the target and draws a fullscreen triangle with
        /// the sheet's material, the given pass and the sheet's properties.
        /// </summary>
        public static void BlitFullscreenTriangle(this CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass)
        {
        }
    }
}
