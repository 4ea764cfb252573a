using UnityEngine;

public static class Tools
{
    // modulo that is never negative, so that stepping left from index 0 wraps to the last: Mod(-1, 4) == 3
    public static int Mod(int a, int n)
    {
        return (a % n + n) % n;
    }

    // wraps text in a rich text color tag
    public static string ColorRichTxt(string text, Color color)
    {
        return string.Format("<color=#{0:X2}{1:X2}{2:X2}{3:X2}>{4}</color>", ToByte(color.r), ToByte(color.g), ToByte(color.b), ToByte(color.a), text);
    }

    static int ToByte(float channel)
    {
        return (int)(Mathf.Clamp01(channel) * 255 + 0.5f);
    }
}
