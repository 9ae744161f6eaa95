using UnityEngine;

/// <summary>
/// Test script: each mouse press gives the body a random-direction impulse of 10 to 19 on the table
/// plane.
/// </summary>
public class QiuTest : MonoBehaviour
{
    public Rigidbody rigidbody;
    public Collider collider;
    /// <summary>
    /// One impulse per click; it rearms on release.
    /// </summary>
    private bool bCd = true;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (!bCd)
                return;
            // Random.Range with ints excludes the max, so components are 0..99; all zero
            // normalizes to zero and gives no push.
            Vector3 force = new Vector3(Random.Range(0, 100), 0, Random.Range(0, 100));
            force.Normalize();
            force *= Random.Range(10, 20);
            rigidbody.AddForce(force, ForceMode.Impulse);
            bCd = false;
        }

        if (Input.GetMouseButtonUp(0))
        {
            bCd = true;
        }
    }
}
