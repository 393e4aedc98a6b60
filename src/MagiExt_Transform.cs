using UnityEngine;

public static class MagiExt_Transform
{
    /// <summary>
    /// Moves the transform to a world height, keeping its world x and z.
    /// </summary>
    public static void SetPositionY(this Transform a_transform, float a_y)
    {
        Vector3 position = a_transform.position;
        position.y = a_y;
        a_transform.position = position;
    }

    /// <summary>
    /// Multiplies the local x scale; -1 flips the object horizontally.
    /// </summary>
    public static void MulLocalScaleX(this Transform a_transform, float a_factor)
    {
        Vector3 scale = a_transform.localScale;
        scale.x *= a_factor;
        a_transform.localScale = scale;
    }
}
