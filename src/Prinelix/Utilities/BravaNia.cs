// The game's everyday helpers for engine objects: the null or destroyed test, safe destroys, child
// cleanup, interface lookup, coroutine stop, decibels. ExtensionMethods offers them as extension
// methods too.
using System.Collections;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix.Utilities
{
    public static class BravaNia
    {
        /// <summary>
        /// True for null, and for an engine object that was destroyed (also when it is held
        /// through an interface, where the engine's own == is not used).
        /// </summary>
        public static bool IsNullOrDestroyed(object obj)
        {
            if (obj is null)
                return true;
            if (obj is Object engineObject)
                return engineObject == null;
            return false;
        }

        /// <summary>
        /// A scene counts as destroyed when it is not (or no longer) a loaded, valid scene.
        /// </summary>
        public static bool IsNullOrDestroyed(Scene scene)
        {
            return !scene.IsValid();
        }

        /// <summary>
        /// True when the object is neither null nor destroyed and, for a collection, holds at least
        /// one element.
        /// </summary>
        public static bool IsValid<T>(T obj)
        {
            if (IsNullOrDestroyed(obj))
                return false;
            if (obj is ICollection collection)
                return collection.Count > 0;
            return true;
        }

        /// <summary>
        /// True when the coroutine handle points to a coroutine.
        /// </summary>
        public static bool IsValid(CoroutineHandle handle)
        {
            return handle.IsValid;
        }

        /// <summary>
        /// Destroys the object at the end of the frame; null or already destroyed does nothing.
        /// </summary>
        public static void Destroy<T>(T obj) where T : Object
        {
            if (obj != null)
                Object.Destroy(obj);
        }

        /// <summary>
        /// Destroys the object at once; null or already destroyed does nothing.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj != null)
                Object.DestroyImmediate(obj);
        }

        /// <summary>
        /// Destroys the game objects of every child of the transform (at the end of the frame).
        /// </summary>
        public static void DestroyAllChildren(Transform transform)
        {
            if (transform == null)
                return;
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.Destroy(transform.GetChild(i).gameObject);
        }

        /// <summary>
        /// Destroys the game objects of every child of a view's transform.
        /// </summary>
        public static void DestroyAllChildren(Prinelix.UI.ITransformViewAdapter view)
        {
            if (!IsNullOrDestroyed(view))
                DestroyAllChildren(view.Transform);
        }

        /// <summary>
        /// Destroys the game objects of every child of the transform at once.
        /// </summary>
        public static void DestroyAllChildrenImmediate(Transform transform)
        {
            if (transform == null)
                return;
            for (int i = transform.childCount - 1; i >= 0; i--)
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
        }

        /// <summary>
        /// The first component of the game object that implements T, or null.
        /// </summary>
        public static T GetInterface<T>(GameObject gameObject) where T : class
        {
            if (gameObject == null)
                return null;
            var components = gameObject.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i] is T result)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// The first component of the component's game object that implements T, or null.
        /// </summary>
        public static T GetInterface<T>(Component component) where T : class
        {
            return component == null ? null : GetInterface<T>(component.gameObject);
        }

        /// <summary>
        /// Stops a coroutine of the behaviour; a null routine or a destroyed behaviour is skipped.
        /// </summary>
        public static void SafeStopCoroutine(MonoBehaviour behaviour, Coroutine routine)
        {
            if (routine != null && behaviour != null)
                behaviour.StopCoroutine(routine);
        }

        /// <summary>
        /// A linear volume (0..1) in decibels for an audio mixer: 1 is 0 dB, silence is -80 dB.
        /// </summary>
        public static float LinearToDecibel(float linear)
        {
            if (linear <= 0.0001f)
                return -80f;
            return Mathf.Max(-80f, 20f * Mathf.Log10(linear));
        }
    }
}
