// Stand-in for NGUI 3 (Tasharen, global namespace): only the members the client scripts call; plain state, no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translations by key for the current language. Without data for a key, the key itself is returned.
/// </summary>
public static class Localization
{
    static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

    /// <summary>The current language's name, such as "English" or "Tiếng Việt".</summary>
    public static string language = "English";

    /// <summary>Supplies the translations of one language.</summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary) { languages[languageName] = dictionary; }

    public static string Get(string key)
    {
        Dictionary<string, string> dict;
        string value;
        if (key != null && languages.TryGetValue(language, out dict) && dict.TryGetValue(key, out value)) return value;
        return key;
    }
}

/// <summary>Real (unscaled) time, which keeps running while Time.timeScale is 0.</summary>
public static class RealTime
{
    public static float time { get { return Time.realtimeSinceStartup; } }
}

/// <summary>NGUI helpers.</summary>
public static class NGUITools
{
    /// <summary>Copies the prefab under the parent at local position zero and scale one.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = EngineLoop.Clone(prefab, parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        go.transform.localScale = new Vector3(1, 1, 1);
        return go;
    }

    public static int RandomRange(int min, int max) { return UnityEngine.Random.Range(min, max + 1); }
}

/// <summary>NGUI's maths helpers.</summary>
public static class NGUIMath
{
    public static Bounds CalculateRelativeWidgetBounds(Transform trans) { return CalculateRelativeWidgetBounds(trans, false); }

    /// <summary>
    /// The box around every widget under the transform (itself included), in its local space. A
    /// label counts at least one line of its font size for each line of its text.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
    {
        var min = new Vector3(float.MaxValue, float.MaxValue);
        var max = new Vector3(float.MinValue, float.MinValue);
        Collect(trans, trans, considerInactive, ref min, ref max);
        if (min.x > max.x) return new Bounds(Vector3.zero, Vector3.zero);
        return new Bounds((min + max) * 0.5f, max - min);
    }

    static void Collect(Transform root, Transform t, bool considerInactive, ref Vector3 min, ref Vector3 max)
    {
        if (!considerInactive && !t.gameObject.activeInHierarchy) return;
        foreach (var w in t.gameObject.GetComponents<UIWidget>())
        {
            if (!considerInactive && !w.enabled) continue;
            float h = w.height;
            var lb = w as UILabel;
            if (lb != null && !string.IsNullOrEmpty(lb.text)) h = Math.Max(h, lb.text.Split('\n').Length * lb.fontSize);
            int p = (int)w.pivot;
            Vector3 scale = Vector3.Scale(t.lossyScale, Inverse(root.lossyScale));
            Vector3 corner = Vector3.Scale(t.position - root.position, Inverse(root.lossyScale))
                + Vector3.Scale(new Vector3(w.width * -(p % 3) * 0.5f, h * ((p / 3) * 0.5f - 1)), scale);
            Vector3 far = corner + Vector3.Scale(new Vector3(w.width, h), scale);
            min = new Vector3(Math.Min(min.x, corner.x), Math.Min(min.y, corner.y));
            max = new Vector3(Math.Max(max.x, far.x), Math.Max(max.y, far.y));
        }
        foreach (var child in t.children.ToArray()) Collect(root, child, considerInactive, ref min, ref max);
    }

    static Vector3 Inverse(Vector3 v) { return new Vector3(v.x == 0 ? 0 : 1 / v.x, v.y == 0 ? 0 : 1 / v.y, v.z == 0 ? 0 : 1 / v.z); }
}

/// <summary>NGUI's text helpers.</summary>
public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    /// <summary>The colour as "RRGGBB", as used in [RRGGBB] markup.</summary>
    public static string EncodeColor(Color c)
    {
        return (Mathf.RoundToInt(c.r * 255) << 16 | Mathf.RoundToInt(c.g * 255) << 8 | Mathf.RoundToInt(c.b * 255)).ToString("X6");
    }
}
