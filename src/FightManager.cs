/*
 * Hands out Camera.main, the first enabled camera tagged MainCamera.
 */
using UnityEngine;

public class FightManager : Singleton<FightManager>
{
    public Camera GetCamera()
    {
        return Camera.main;
    }
}
