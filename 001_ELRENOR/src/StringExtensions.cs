using UnityEngine;

/// <summary>
/// Rich-text colouring of log and debug strings.
/// </summary>
public static class StringExtensions
{
    /// <summary>
    /// The text wrapped in a rich-text color tag: "a".InColor(Color.red) gives
    /// "&lt;color=#FF0000FF&gt;a&lt;/color&gt;".
    /// </summary>
    public static string InColor(this string text, Color color)
    {
        return "<color=#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b) + ToHex(color.a) + ">" + text + "</color>";
    }

    public static string InRed(this string text)
    {
        return text.InColor(Color.red);
    }

    public static string InGreen(this string text)
    {
        return text.InColor(Color.green);
    }

    public static string InBlue(this string text)
    {
        return text.InColor(Color.blue);
    }

    public static string InYellow(this string text)
    {
        return text.InColor(Color.yellow);
    }

    static string ToHex(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f).ToString("X2");
    }
}
