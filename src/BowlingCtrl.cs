using UnityEngine;

// Keeps the bowling touch, its state and the left-right limit; while touched the object stays
// within -limit..limit on x.
public class BowlingCtrl : MonoBehaviour
{
    private float maxLeftRight;
    private bool isTouchDown;
    private BowlingStateType state;

    public void SetMaxLeftRight(float maxX)
    {
        maxLeftRight = maxX;
    }

    public void SetTouchDown(bool isTouch)
    {
        isTouchDown = isTouch;
    }

    public void ChangeState(BowlingStateType type)
    {
        state = type;
    }

    public int GetBowlingTouchState()
    {
        return (int)state;
    }

    public void Dispose()
    {
        isTouchDown = false;
    }

    private void LateUpdate()
    {
        if (isTouchDown && maxLeftRight > 0)
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, -maxLeftRight, maxLeftRight);
            transform.position = pos;
        }
    }
}
