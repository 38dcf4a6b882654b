// The rest of the game's global extension methods: first/any/all/last/for-each over lists without
// LINQ's enumerator allocations (with an optional argument passed to the test, so a static method
// can serve as the test), and small helpers on strings, numbers, events, arrays and types.
using System;
using System.Collections.Generic;
using Prinelix;
using Renmelia;

public static partial class ExtensionMethods
{
    public static T FirstOrDefault_NonAlloc<T>(this IEnumerable<T> source)
    {
        if (source == null)
            return default(T);
        if (source is IList<T> list)
            return list.Count > 0 ? list[0] : default(T);
        foreach (var item in source)
            return item;
        return default(T);
    }

    public static T FirstOrDefault_NonAlloc<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        if (source == null)
            return default(T);
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate(list[i]))
                    return list[i];
            return default(T);
        }
        foreach (var item in source)
            if (predicate(item))
                return item;
        return default(T);
    }

    public static T FirstOrDefault_NonAlloc<T, TArg>(this IEnumerable<T> source, Func<T, TArg, bool> predicate, TArg arg)
    {
        if (source == null)
            return default(T);
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate(list[i], arg))
                    return list[i];
            return default(T);
        }
        foreach (var item in source)
            if (predicate(item, arg))
                return item;
        return default(T);
    }

    public static T LastOrDefault_NonAlloc<T>(this IEnumerable<T> source)
    {
        if (source == null)
            return default(T);
        if (source is IList<T> list)
            return list.Count > 0 ? list[list.Count - 1] : default(T);
        T last = default(T);
        foreach (var item in source)
            last = item;
        return last;
    }

    public static bool Any_NonAlloc<T>(this IEnumerable<T> source)
    {
        if (source == null)
            return false;
        if (source is ICollection<T> collection)
            return collection.Count > 0;
        foreach (var item in source)
            return true;
        return false;
    }

    public static bool Any_NonAlloc<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        if (source == null)
            return false;
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate(list[i]))
                    return true;
            return false;
        }
        foreach (var item in source)
            if (predicate(item))
                return true;
        return false;
    }

    public static bool Any_NonAlloc<T, TArg>(this IEnumerable<T> source, Func<T, TArg, bool> predicate, TArg arg)
    {
        if (source == null)
            return false;
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate(list[i], arg))
                    return true;
            return false;
        }
        foreach (var item in source)
            if (predicate(item, arg))
                return true;
        return false;
    }

    /// <summary>
    /// True when every element passes; true for an empty or null source.
    /// </summary>
    public static bool All_NonAlloc<T>(this IEnumerable<T> source, Func<T, bool> predicate)
    {
        if (source == null)
            return true;
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                if (!predicate(list[i]))
                    return false;
            return true;
        }
        foreach (var item in source)
            if (!predicate(item))
                return false;
        return true;
    }

    public static void ForEach_NonAlloc<T>(this IEnumerable<T> source, Action<T> action)
    {
        if (source == null)
            return;
        if (source is IList<T> list)
        {
            for (int i = 0; i < list.Count; i++)
                action(list[i]);
            return;
        }
        foreach (var item in source)
            action(item);
    }

    public static bool DoesntContain<T>(this ICollection<T> collection, T item)
    {
        return collection == null || !collection.Contains(item);
    }

    /// <summary>
    /// True when the index is that of the list's last element.
    /// </summary>
    public static bool IsLast<T>(this IList<T> list, int index)
    {
        return list != null && index == list.Count - 1;
    }

    /// <summary>
    /// Puts the list in a random order (Fisher-Yates, with the engine's random numbers).
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        if (list == null)
            return;
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T swap = list[i];
            list[i] = list[j];
            list[j] = swap;
        }
    }

    /// <summary>
    /// Index of the first element that passes, or -1.
    /// </summary>
    public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> match)
    {
        if (source == null)
            return -1;
        int index = 0;
        foreach (var item in source)
        {
            if (match(item))
                return index;
            index++;
        }
        return -1;
    }

    public static string Join(this IEnumerable<string> values, string separator)
    {
        return string.Join(separator, values);
    }

    public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
    {
        return collection == null || collection.Count == 0;
    }

    /// <summary>
    /// The MiniGuid written in the text (Guid form, as MiniGuid.ToString writes it); the default
    /// MiniGuid when the text is not a Guid.
    /// </summary>
    public static MiniGuid ToMiniGuid(this string value)
    {
        Guid guid;
        if (string.IsNullOrEmpty(value) || !Guid.TryParse(value, out guid))
            return default(MiniGuid);
        return new MiniGuid(guid);
    }

    /// <summary>
    /// The player with this id, or null.
    /// </summary>
    public static IPlayer GetPlayerFromId(this int id)
    {
        return PlayerUtilities.GetPlayerFromId(id);
    }

    /// <summary>
    /// Invokes the event's handlers, if it has any.
    /// </summary>
    public static void Raise(this Action action)
    {
        action?.Invoke();
    }

    public static void Raise<T>(this Action<T> action, T arg)
    {
        action?.Invoke(arg);
    }

    public static void Raise<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        action?.Invoke(arg1, arg2);
    }

    /// <summary>
    /// True for Nullable&lt;T&gt; types.
    /// </summary>
    public static bool IsNullable(this Type type)
    {
        return type != null && Nullable.GetUnderlyingType(type) != null;
    }

    public static bool IsIntegralNumeric(this Type type)
    {
        return type == typeof(sbyte) || type == typeof(byte) || type == typeof(short) || type == typeof(ushort)
            || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong);
    }

    public static bool IsFloatingPointNumeric(this Type type)
    {
        return type == typeof(float) || type == typeof(double) || type == typeof(decimal);
    }

    /// <summary>
    /// True on the frame the key is pressed.
    /// </summary>
    public static bool IsKeyDown(this UnityEngine.KeyCode key)
    {
        return UnityEngine.Input.GetKeyDown(key);
    }

    /// <summary>
    /// The rectangle, given in the local space of one transform, in the local space of another
    /// (the bounds of its four transformed corners).
    /// </summary>
    public static UnityEngine.Rect TransformRect(this UnityEngine.Rect rect, UnityEngine.Transform from, UnityEngine.Transform to)
    {
        float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
        for (int i = 0; i < 4; i++)
        {
            var corner = new UnityEngine.Vector3(i % 2 == 0 ? rect.xMin : rect.xMax, i < 2 ? rect.yMin : rect.yMax, 0f);
            var local = to.InverseTransformPoint(from.TransformPoint(corner));
            xMin = UnityEngine.Mathf.Min(xMin, local.x);
            yMin = UnityEngine.Mathf.Min(yMin, local.y);
            xMax = UnityEngine.Mathf.Max(xMax, local.x);
            yMax = UnityEngine.Mathf.Max(yMax, local.y);
        }
        return UnityEngine.Rect.MinMaxRect(xMin, yMin, xMax, yMax);
    }

    /// <summary>
    /// A byte count in the unit (each unit 1024 of the one before).
    /// </summary>
    public static double ToSize(this int bytes, Prinelix.IO.ESizeUnits unit) => ToSize((long)bytes, unit);

    public static double ToSize(this long bytes, Prinelix.IO.ESizeUnits unit) => bytes / Math.Pow(1024, (int)unit);
}
