using System;
using UnityEngine;

// Forwards collision enter to its owner.
public class CollisionEvent : MonoBehaviour
{
    public int id;
    public Action<Collision> onEnterAction;

    private void OnCollisionEnter(Collision collision)
    {
        onEnterAction?.Invoke(collision);
    }
}
