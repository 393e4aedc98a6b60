using UnityEngine;

/// <summary>
/// Copies of a vector with one component replaced.
/// </summary>
public static class MagiExt_Vector3
{
    public static Vector3 SetX(this Vector3 a_vector, float a_x)
    {
        a_vector.x = a_x;
        return a_vector;
    }

    public static Vector3 SetY(this Vector3 a_vector, float a_y)
    {
        a_vector.y = a_y;
        return a_vector;
    }
}
