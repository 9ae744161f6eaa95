using UnityEngine;

// Moves its object along disNormal at moveSpeed while the touch is down.
public class CharacterCtrl : MonoBehaviour
{
    public float moveSpeed;
    public bool isDown;
    public Vector3 disNormal;

    private void Update()
    {
        if (isDown)
            transform.position += disNormal.normalized * moveSpeed * Time.deltaTime;
    }

    public void TouchEnded()
    {
        isDown = false;
    }

    public void Dispose()
    {
        isDown = false;
        disNormal = Vector3.zero;
    }
}
