/*
 * Holds only a private static field typed as its own class.
 */
using UnityEngine;

public class MBallCollider
{
    private static MBallCollider _instance;
}
