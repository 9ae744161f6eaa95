using UnityEngine;

// Ghost ball of the free-ball placement: while isFreeBall, overlapping a ball or a cushion sets
// isCollider (cleared when the overlap ends; Stay sets it again while another overlap lasts).
public class VirtaulBall : MonoBehaviour
{
    public bool isFreeBall;
    public bool isCollider;

    private void OnTriggerEnter(Collider other) { _Overlap(other, true); }

    private void OnTriggerStay(Collider other) { _Overlap(other, true); }

    private void OnTriggerExit(Collider other) { _Overlap(other, false); }

    private void OnCollisionEnter(Collision collision) { _Overlap(collision.collider, true); }

    private void OnCollisionExit(Collision collision) { _Overlap(collision.collider, false); }

    private void _Overlap(Collider other, bool overlap)
    {
        if (isFreeBall && (other.tag == "Ball" || other.tag == "Wall"))
            isCollider = overlap;
    }
}
