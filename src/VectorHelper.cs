/*
 * Builds Unity vectors from separate float components, for callers that pass plain numbers.
 */
using UnityEngine;

public static class VectorHelper
{
    public static Vector3 ToVector3(float x, float y, float z)
    {
        return new Vector3(x, y, z);
    }

    public static Vector2 ToVector2(float x, float y)
    {
        return new Vector2(x, y);
    }
}
