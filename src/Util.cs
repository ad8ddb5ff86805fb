/*
 * A set of static helpers for IMGUI drawing, logging that is echoed to the browser console in the
 * web player, and a string form for nullable colours. It also reads the Android SDK level through
 * JNI, finds the largest projected value in a sequence, and edits arrays through copies. Most
 * array methods return a new array rather than changing the one passed in. ForEach and Sort work
 * on the given array itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Utils;
using System.Linq;

public static class Util
{
    public static void DrawActualSizeTexture(Vector2 pos, Texture texture, float scale = 1.0f)
    {
        // The texture is drawn at its own pixel size times the scale, with pos as its top-left
        // corner.
        Rect rect = new Rect(pos.x, pos.y, texture.width * scale, texture.height * scale);
        GUI.DrawTexture(rect, texture);
    }
    public static void DrawSimpleText(Vector2 pos, GUIStyle style,string text)
    {
        // The label's box is as large as the screen, starting at pos, so long text is not clipped
        // early.
        Rect rect = new Rect(pos.x, pos.y, Screen.width, Screen.height);
        GUI.Label(rect, text, style); 
    }
    static void JavascriptLog(String msg)
    {
        Application.ExternalCall("console.log", msg);
    }
    public static void Log(string message)
    {
        Debug.Log(message);
       
        // In the web player the message also goes to the page's JavaScript console.
        if (Application.isWebPlayer)
        {
            JavascriptLog(message);
        }
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);

        if (Application.isWebPlayer)
        {
            JavascriptLog(message);
        }
    }
    public static string SerializeColor(Color? color)
    {
        if(!color.HasValue)
        {
            return null;
        }        
        // Example: (1, 0.5, 0, 1) becomes "1-0.5-0-1". The invariant culture keeps a dot as the
        // decimal mark so DeserializeColor can read the string back.
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}-{1}-{2}-{3}", color.Value.r, color.Value.g, color.Value.b, color.Value.a);
    }
    public static Color? DeserializeColor(string colorString)
    {
        if(string.IsNullOrEmpty(colorString))
        {
            return default(Color?);
        }
        var tokens = colorString.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
        // Anything other than exactly four tokens yields null; a token that is not a number makes
        // float.Parse throw.
        if(tokens.Length!=4)
        {
            return default(Color?);
        }
        var c = System.Globalization.CultureInfo.InvariantCulture;
        return new Color(float.Parse(tokens[0], c), float.Parse(tokens[1], c), float.Parse(tokens[2], c), float.Parse(tokens[3], c));

    }
     
    public static int GetAndroidSdkLevel()
    {
        // Need this ugliness to access Android SDK version in Unity
        // http://answers.unity3d.com/questions/12108/android-detecting-os-version.html
        IntPtr clsVersion = AndroidJNI.FindClass("android.os.Build$VERSION");
        // "I" is the JNI type signature for an int field.
        IntPtr fieldSDK_INT = AndroidJNI.GetStaticFieldID(clsVersion, "SDK_INT", "I");
        int sdkLevel = AndroidJNI.GetStaticIntField(clsVersion, fieldSDK_INT);
        return sdkLevel;
    }

    public static float FindMax<T>(this IEnumerable<T> list, Converter<T, float> projection)
    {
        // An empty sequence throws instead of returning the starting minimum.
        if (!list.Any()) throw new InvalidOperationException("Empty list");

        float currentMax = float.MinValue;

        foreach (var item in list)
        {
            var value = projection(item);
            if (value > currentMax)
                currentMax = value;
        }

        return currentMax;
    }

     
    public static int FindMax<T>(this IEnumerable<T> list, Converter<T, int> projection)
    {
        if (!list.Any()) throw new InvalidOperationException("Empty list");

        int currentMax = int.MinValue;

        foreach (var item in list)
        {
            var value = projection(item);
            if (value > currentMax)
                currentMax = value;
        }

        return currentMax;
    } 

    public static T[] AddRange<T>(this T[] sequence, T[] items)
    {
        // A null array counts as empty, so Add and AddRange can start from nothing.
        return (sequence ?? Enumerable.Empty<T>()).Concat(items).ToArray();
    }

    public static T[] Add<T>(this T[] sequence, T item)
    {
        return (sequence ?? Enumerable.Empty<T>()).Concat(new[] { item }).ToArray();
    }

    public static T[] Remove<T>(this T[] sequence, T item)
    {
        // Only the first equal item is removed; if none matches, an unchanged copy comes back.
        var list = sequence.ToList();
        list.Remove(item);
        return list.ToArray();
    }

    public static T[] RemoveAll<T>(this T[] sequence, Predicate<T> match)
    {
        var list = sequence.ToList();
        list.RemoveAll(match);
        return list.ToArray();
    }

    public static T[] RemoveAt<T>(this T[] sequence, int index)
    {
        var list = sequence.ToList();
        // An index out of range throws.
        list.RemoveAt(index);
        return list.ToArray();
    }

    /// <summary>
    /// Utility Method to use readonly ForEach from an IEnumerable
    /// Hopefully if .Net 4 gets caught up, this won't be necessary
    /// </summary>
    public static void ForEach<T>(this T[] sequence, Action<T> action)
    {
        Array.ForEach(sequence, action);
    }

    /// <summary>
    /// Alias to the Sort method available in List, for removing dependency on Lists for simplicity
    /// </summary>
    public static void Sort<T>(this T[] sequence, Comparison<T> comparison)
    {
        // Sorts the array in place, unlike the copying methods above.
        Array.Sort(sequence, comparison);
    }

    public static T[] Clear<T>(this T[] sequence)
    {
        // The passed array is not emptied; callers must assign the returned array.
        return new T[0];
    }
}
