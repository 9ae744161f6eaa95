using System;
using UnityEngine;

// Forwards trigger enter, and trigger stay at most once per TriggerStayInterval, to its owner.
public class TriggerEvent : MonoBehaviour
{
    public int id;
    public Action<Collider> onEnterAction;
    public Action<Collider> onStayAction;
    public float TriggerStayInterval = 0.1f;

    private float lastStayTime = float.NegativeInfinity;

    private void OnTriggerEnter(Collider other)
    {
        onEnterAction?.Invoke(other);
    }

    private void OnTriggerStay(Collider other)
    {
        if (Time.time - lastStayTime < TriggerStayInterval)
            return;
        lastStayTime = Time.time;
        onStayAction?.Invoke(other);
    }
}
