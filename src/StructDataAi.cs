/*
 * Plain data: a goal flag with an aim direction, position and point.
 */
using UnityEngine;

public class StructDataAi
{
    public bool isGoal;
    public Vector2 aimDir;
    public Vector3 aimPos;
    public Vector2 aimPoint;
}
