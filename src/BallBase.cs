using System.Collections.Generic;
using UnityEngine;

// Base of every ball: motion state and damping, rolling, the count of ball contacts, the
// two-sided force exchange at ball contacts and the pocket report to Lua.
public class BallBase : MonoBehaviour
{
    public int _luaId;
    public int _nBallNum;
    public bool isFire;
    public bool isBallStop;
    public float speed;
    public Vector3 moveDir;
    public int colliderBallNum;
    public Rigidbody ballRgb;
    public SphereCollider ballCollider;

    // Fractions taken off the speed: per fixed step, per ball contact, per cushion; below _nStop the ball stops.
    protected float _nMoveDamping = 0.01f;
    protected float _nColliderDamping = 0.1f;
    protected float _nWallDamping = 0.2f;
    protected float _nStop = 0.05f;

    protected List<int> _vColliderIdList = new List<int>();
    protected Dictionary<int, Vector3> _vForceMap = new Dictionary<int, Vector3>();
    protected List<int> _vColliderOverList = new List<int>();

    public float nMoveDamping { get { return _nMoveDamping; } set { _nMoveDamping = value; } }
    public float nColliderDamping { get { return _nColliderDamping; } set { _nColliderDamping = value; } }
    public float nWallDamping { get { return _nWallDamping; } set { _nWallDamping = value; } }
    public float nStop { get { return _nStop; } set { _nStop = value; } }

    public void Init()
    {
        ballRgb = GetComponent<Rigidbody>();
        ballCollider = GetComponent<SphereCollider>();
        _vColliderIdList.Clear();
        _vForceMap.Clear();
        _vColliderOverList.Clear();
    }

    public bool HasCollider(int id)
    {
        return _vColliderIdList.Contains(id);
    }

    // Both balls of a contact report to each other under the other's collider id: the first
    // report stores the force, the second sums both into the new velocity on the table plane.
    public void AddForceToBall(Vector3 force, int id)
    {
        if (!HasCollider(id))
        {
            _vColliderIdList.Add(id);
            _vForceMap[id] = force;
            return;
        }
        Vector3 temp = _vForceMap[id] + force;
        temp.y = 0;
        speed = temp.magnitude;
        moveDir = temp.normalized;
        ballRgb.velocity = temp;
        if (speed >= _nStop)
            isBallStop = false;
        _vColliderIdList.Remove(id);
        _vForceMap.Remove(id);
        if (temp.magnitude >= 0.1f)
            _vColliderOverList.Add(id);
    }

    // Rolls without slipping: turns by the arc travelled this step over the radius, about the
    // horizontal axis across the motion.
    protected void _BallRotate()
    {
        Vector3 v = ballRgb.velocity;
        v.y = 0;
        if (v == Vector3.zero)
            return;
        float angle = v.magnitude * Time.fixedDeltaTime / ballCollider.radius * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.Cross(Vector3.up, v).normalized) * transform.rotation;
    }

    // A ball contact is counted when it ends; the count is reset when the ball stops.
    protected void OnCollisionExit(Collision collision)
    {
        if (collision.collider.tag == "Ball")
            colliderBallNum++;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Hole")
            return;
        ballRgb.velocity = Vector3.zero;
        speed = 0;
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("ball", _nBallNum);
        data.Add("goal", other.name);
        data.Add("collider_obj_num", colliderBallNum);
        data.Add("id", _luaId);
        APP.EventManager.CallLuaFunc("callback_goal_event_message", JsonHelper.ToJson(data));
        gameObject.SetActive(false);
    }
}
