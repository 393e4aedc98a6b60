using UnityEngine;

public static class MagiExt_Matrix4x4
{
    /// <summary>
    /// The matrix with its translation replaced by a_position; rotation and scale are kept.
    /// </summary>
    public static Matrix4x4 SetPosition(Matrix4x4 a_matrix, Vector3 a_position)
    {
        a_matrix.m03 = a_position.x;
        a_matrix.m13 = a_position.y;
        a_matrix.m23 = a_position.z;
        return a_matrix;
    }
}
