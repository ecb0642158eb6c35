/*
 * Extension methods that turn vectors into comma-separated text and back. All three use the
 * invariant culture, so decimals use a point and never a comma that would break the split on ','.
 */
using System.Globalization;
using UnityEngine;

public static class Utilities
{
    public static string ToV3String(this Vector3 value)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", value.x, value.y, value.z);
    }

    public static string ToV2String(this Vector2 value)
    {
        // z is written as 0 so the text has three parts and ToV3 can read it back.
        return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", value.x, value.y, 0);
    }

    public static Vector3 ToV3(this string value)
    {
        var vector = Vector3.zero;

        // Null, empty or fewer than three parts give Vector3.zero. Parts past the third are
        // ignored, and a part that is not a number makes float.Parse throw.
        if (string.IsNullOrEmpty(value)) { return vector; }

        string[] ary = value.Split(',');
        if (ary.Length < 3) { return vector; }

        vector.x = float.Parse(ary[0], CultureInfo.InvariantCulture);
        vector.y = float.Parse(ary[1], CultureInfo.InvariantCulture);
        vector.z = float.Parse(ary[2], CultureInfo.InvariantCulture);

        return vector;
    }
}
