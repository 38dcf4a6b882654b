// The game's extension methods on engine objects and on the interfaces its components implement:
// the null or destroyed test, validity, interface lookup, child cleanup and coroutine stop (the
// rules are those of Prinelix.Utilities.BravaNia).
using System.Collections.Generic;
using MEC;
using Prinelix.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class ExtensionMethods
{
    /// <summary>
    /// True for null, and for an engine object that was destroyed, also when held through an interface.
    /// </summary>
    public static bool IsNullOrDestroyed(this object obj) => BravaNia.IsNullOrDestroyed(obj);

    public static bool IsNullOrDestroyed(this Scene scene) => BravaNia.IsNullOrDestroyed(scene);

    /// <summary>
    /// Neither null nor destroyed and, for a collection, not empty.
    /// </summary>
    public static bool IsValid<T>(this T obj) => BravaNia.IsValid(obj);

    public static bool IsValid(this CoroutineHandle handle) => BravaNia.IsValid(handle);

    /// <summary>
    /// The first component of the game object that implements T, or null.
    /// </summary>
    public static T GetInterface<T>(this GameObject gameObject) where T : class => BravaNia.GetInterface<T>(gameObject);

    /// <summary>
    /// The first component of the component's game object that implements T, or null.
    /// </summary>
    public static T GetInterface<T>(this Component component) where T : class => BravaNia.GetInterface<T>(component);

    /// <summary>
    /// Every component implementing T on the transform and below it; inactive ones too when asked.
    /// </summary>
    public static T[] GetInterfacesInChildren<T>(this Transform transform, bool includeInactive) where T : class
    {
        var result = new List<T>();
        if (transform == null)
            return result.ToArray();
        foreach (var component in transform.GetComponentsInChildren<Component>(includeInactive))
        {
            if (component is T match)
                result.Add(match);
        }
        return result.ToArray();
    }

    /// <summary>
    /// The first child of the transform (the first active one when asked), or null.
    /// </summary>
    public static Transform GetFirstChild(this Transform transform, bool activeOnly)
    {
        if (transform == null)
            return null;
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (!activeOnly || child.gameObject.activeSelf)
                return child;
        }
        return null;
    }

    public static Transform GetFirstChild(this GameObject gameObject, bool activeOnly)
    {
        return gameObject == null ? null : GetFirstChild(gameObject.transform, activeOnly);
    }

    public static void DestroyAllChildren(this Transform transform) => BravaNia.DestroyAllChildren(transform);

    public static void DestroyAllChildren(this Prinelix.UI.ITransformViewAdapter view) => BravaNia.DestroyAllChildren(view);

    public static void DestroyAllChildrenImmediate(this Transform transform) => BravaNia.DestroyAllChildrenImmediate(transform);

    /// <summary>
    /// Stops a coroutine of the behaviour; a null routine or a destroyed behaviour is skipped.
    /// </summary>
    public static void SafeStopCoroutine(this MonoBehaviour behaviour, Coroutine routine) => BravaNia.SafeStopCoroutine(behaviour, routine);

    /// <summary>
    /// Invokes the event's listeners.
    /// </summary>
    public static void Raise(this UnityEngine.Events.UnityEvent unityEvent) => unityEvent?.Invoke();
    public static bool IsNotNullOrDestroyed(this object obj) => !BravaNia.IsNullOrDestroyed(obj);

    /// <summary>
    /// Destroys the object at the end of the frame; null or already destroyed does nothing.
    /// </summary>
    public static void Destroy(this Object obj) => BravaNia.Destroy(obj);

    /// <summary>
    /// The player's id, or -1 when there is no player.
    /// </summary>
    public static int GetPlayerId_Safe(this Prinelix.IPlayer player) => BravaNia.IsNullOrDestroyed(player) ? -1 : player.Id;

    /// <summary>
    /// The game's player whose input this Rewired player is, or null.
    /// </summary>
    public static Prinelix.IPlayer GetPlayerFromInput(this Rewired.Player input)
    {
        if (input == null)
            return null;
        foreach (var player in Prinelix.PlayerRegistry.AllPlayers)
        {
            if (!BravaNia.IsNullOrDestroyed(player) && player.Input != null && player.Input.id == input.id)
                return player;
        }
        return null;
    }

    /// <summary>
    /// The attribute of type T on an enum value, or null.
    /// </summary>
    public static T GetAttribute<T>(this System.Enum value) where T : System.Attribute => Prinelix.Utilities.Reflection.Reflection.GetAttribute<T>(value);

    /// <summary>
    /// True while the level that holds the object is still loading (see LevelLoader.IsLoading).
    /// </summary>
    public static bool IsLoading(this GameObject gameObject) => LevelLoader.IsLoading(gameObject);

    /// <summary>
    /// True for a prefab (an asset), which belongs to no scene.
    /// </summary>
    public static bool IsPrefab(this GameObject gameObject) => gameObject != null && !gameObject.scene.IsValid();
}
