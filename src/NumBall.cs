using UnityEngine;

// Object ball: moves and stops like the cue ball without spin, rebounds from cushions, takes and
// gives force at ball contacts; GotoGoal sends it into the nearest pocket after a delay.
public class NumBall : BallBase
{
    public FightObstacle fightObs;

    private bool _toGoal;
    private float _goalTime;
    private float nTimer;
    private Vector3 lastPos = Vector3.zero;

    public void GotoGoal(float delay)
    {
        _goalTime = Time.time + delay;
        _toGoal = true;
    }

    // Heads for the nearest "Hole" collider on the table plane, fast enough to reach it before
    // the per-step damping stops the ball.
    private void _GotoNearHole()
    {
        Vector3 best = Vector3.zero;
        float min = float.MaxValue;
        foreach (Collider hole in FindObjectsOfType<Collider>())
        {
            if (hole.tag != "Hole")
                continue;
            Vector3 d = hole.transform.position - transform.position;
            d.y = 0;
            if (d.magnitude < min)
            {
                min = d.magnitude;
                best = d;
            }
        }
        if (min == float.MaxValue)
            return;
        moveDir = best.normalized;
        speed = min * _nMoveDamping / (1 - _nMoveDamping) / Time.fixedDeltaTime * 1.2f + _nStop;
        ballRgb.velocity = moveDir * speed;
        isBallStop = false;
    }

    private void Start()
    {
        Init();
    }

    private void FixedUpdate()
    {
        if (_toGoal && Time.time >= _goalTime)
        {
            _toGoal = false;
            _GotoNearHole();
        }
        _BallSpeedUpdate();
        _BallRotate();
        _BallIsStop();
    }

    private void _BallSpeedUpdate()
    {
        speed = speed * (1 - _nMoveDamping);
        if (speed < _nStop)
        {
            speed = 0;
            colliderBallNum = 0;
            _vColliderOverList.Clear();
            ballRgb.velocity = Vector3.zero;
            ballRgb.angularVelocity = Vector3.zero;
            return;
        }
        // Direction from the current velocity, so turns made by contacts carry on.
        moveDir = ballRgb.velocity.normalized;
        ballRgb.velocity = moveDir * speed;
    }

    // Same check as the cue ball: about every 0.3 a ball that hasn't moved counts as stopped.
    private void _BallIsStop()
    {
        nTimer += 0.017f;
        if (nTimer > 0.3f)
        {
            nTimer = 0f;
            isBallStop = lastPos == transform.position;
            lastPos = transform.position;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.tag == "Wall")
        {
            speed = speed - speed * _nWallDamping;
            Vector3 normal = collision.contacts[0].normal;
            // Already moving away from the cushion: nothing to reflect.
            if (Vector3.Angle(moveDir, normal) < 90)
                return;
            moveDir = Vector3.Reflect(moveDir, normal);
            ballRgb.velocity = moveDir * speed;
        }
        else if (collision.collider.tag == "Ball")
        {
            BallBase otherBall = collision.gameObject.GetComponent<BallBase>();
            speed = speed - speed * _nColliderDamping;
            if (speed >= _nStop)
                FightMusicManager.GetInstance().Play("GameMusic/BallCollider", speed / 5);
            Vector3 toOther = (collision.transform.position - transform.position).normalized;
            float angle = Vector3.SignedAngle(moveDir, toOther, Vector3.up);
            // The other ball is behind: this ball keeps its speed and gives nothing.
            if (Mathf.Abs(angle) > 90)
            {
                otherBall.AddForceToBall(Vector3.zero, ballCollider.GetInstanceID());
                AddForceToBall(speed * moveDir, collision.collider.GetInstanceID());
                return;
            }
            // The other ball takes the cos share along the line of centres, this one keeps the
            // sin share turned 90 degrees off that line.
            Vector3 reflect = Quaternion.AngleAxis(angle > 0 ? angle - 90 : angle + 90, Vector3.up) * moveDir;
            float radian = Mathf.Abs(angle) * Mathf.Deg2Rad;
            otherBall.AddForceToBall(Mathf.Cos(radian) * speed * toOther, ballCollider.GetInstanceID());
            AddForceToBall(Mathf.Sin(radian) * speed * reflect, collision.collider.GetInstanceID());
        }
    }
}
