/*
 * Static helpers for copying a component between GameObjects, formatting seconds as text, and
 * finding the side or angle between vectors.
 */
using UnityEngine;
using System.Reflection;

using TimeSpan = System.TimeSpan;

public static class UtilityExtensions
{
    /// <summary>
    /// Reuses a component of the same runtime type on destination, or adds one. Then it copies the
    /// public instance fields and the readable, writable properties, skipping name and the Material
    /// and Material[] properties.
    /// </summary>
    public static T CopyComponent<T>(this T original, GameObject destination) where T : Component
    {
        System.Type type = original.GetType();
        var dst = destination.GetComponent(type) as T;
        if (!dst) dst = destination.AddComponent(type) as T;

        var fields = type.GetFields();
        foreach (var field in fields)
        {
            if (field.IsStatic)
                continue;
            field.SetValue(dst, field.GetValue(original));
        }

        var props = type.GetProperties();
        foreach (var prop in props)
        {
            if (!prop.CanWrite || !prop.CanRead || prop.Name == "name" || prop.PropertyType.Equals(typeof(Material)) || prop.PropertyType.Equals(typeof(Material[]))) continue;
            prop.SetValue(dst, prop.GetValue(original, null), null);
        }
        return dst;
    }

    /// <summary>
    /// Hours and minutes appear only when nonzero: 3725 gives "01h:02m:05s", 65 gives "01m:05s",
    /// and 3605 gives "01h:05s".
    /// </summary>
    public static string FormatTime(float seconds)
    {
        var t = TimeSpan.FromSeconds(seconds);
        string answer = t.Hours > 0 ? t.Hours.ToString("00") + "h:" : string.Empty;
        answer += t.Minutes > 0 ? t.Minutes.ToString("00") + "m:" : string.Empty;
        answer += t.Seconds.ToString("00") + "s";

        return answer;
    }

    public static Vector2 ToVector2(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.y);
    }

    public static float AngleDirTo(this Vector2 A, Vector2 B)
    {
        return AngleDir(A, B);
    }

    public static float AngleDir(Vector2 A, Vector2 B)
    {
        // This is the negated 2D cross product, so A=(1,0) and B=(0,1) give -1; the sign says on
        // which side B lies.
        return A.x * -B.y + A.y * B.x;
    }

    public static float AngleDirTo(this Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        return AngleDir(fwd, targetDir, up);
    }

    /// <summary>
    /// Example: fwd (0,0,1), target (1,0,0) and up (0,1,0) give the cross product (0,1,0) and a dot
    /// product of 1, so the method returns 1.
    /// </summary>
    public static float AngleDir(Vector3 fwd, Vector3 targetDir, Vector3 up)
    {
        Vector3 perp = Vector3.Cross(fwd, targetDir);
        float dir = Vector3.Dot(perp, up);

        if (dir > 0f) { return 1f; }
        else if (dir < 0f) { return -1f; }
        else { return 0f; }
    }

    public static float AngleTo(this Vector3 from, Vector3 to)
    {
        // Clamping keeps a rounded dot product just past ±1 from making Acos return NaN; the
        // result lies between 0 and 180 degrees.
        return Mathf.Acos(Mathf.Clamp(Vector3.Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
    }


}
