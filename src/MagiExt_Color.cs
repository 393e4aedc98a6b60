using UnityEngine;

public static class MagiExt_Color
{
    /// <summary>
    /// The colour with its alpha multiplied by a_factor.
    /// </summary>
    public static Color MulAlpha(Color a_color, float a_factor)
    {
        a_color.a *= a_factor;
        return a_color;
    }
}
