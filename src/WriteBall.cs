/*
 * Drives the cue ball: it builds aim-line and ghost-ball visuals from asset bundles, previews a
 * shot by sweeping the rigidbody along the aim, and turns a stroke into velocity plus decaying
 * forward and sideways extras. ShowAimLine must run before HitBall, because HitBall does nothing
 * until the preview has set hitDir. The preview also records the predicted target and split
 * directions, which OnCollisionEnter uses if that same ball is struck first. Each FixedUpdate
 * decays the extras and rebuilds velocity. Ball contacts exchange impulses through paired
 * AddForceToBall calls, and entering a pocket reports the goal to Lua as JSON.
 */
using System.Collections.Generic;
using UnityEngine;

public class WriteBall : BallBase
{
    /// <summary>
    /// Aim lines by index: 0 runs from the cue ball to the contact point, 1 is the object ball's
    /// path, and 2 is the cue ball's deflection.
    /// </summary>
    public List<LineRenderer> vLineList;
    /// <summary>
    /// Ghost ball placed where the cue ball's centre will be at contact.
    /// </summary>
    public GameObject virtualBall;
    public GameObject freeBallRing;
    public VirtaulBall virBall;
    
    /// <summary>
    /// Second line set drawn by ShowAimLineToGuide. It is filled only by InitGuide, which Init does
    /// not call.
    /// </summary>
    public List<LineRenderer> vGuideLine;
    public GameObject guideBall;
    public VirtaulBall guideVirBall;
    
    /// <summary>
    /// Unit direction of the cue ball's deflection, stored by ShowAimLine and reset to zero after
    /// any non-ground collision.
    /// </summary>
    protected Vector3 onceReflectForce = VectorHelper.ToVector3(0, 0, 0); //一次反弹力方向
    /// <summary>
    /// Unit direction from the predicted contact point to the target's centre, which is the way the
    /// struck ball is pushed.
    /// </summary>
    protected Vector3 onceForceDir = VectorHelper.ToVector3(0, 0, 0);

    /// <summary>
    /// Instance ID of the target's transform from the last ShowAimLine, or -1 when no prediction is
    /// pending.
    /// </summary>
    public int onceID = -1;
    
    private bool _bOnce = false;

    /// <summary>
    /// When set, the next ball contact marks the other ball's isFire and clears this flag. Leaving
    /// any ball contact also clears it.
    /// </summary>
    public bool bFireBall = false;
    /// <summary>
    /// Set on every ball contact. While true, _colliderForwardSpeed is added to velocity.
    /// </summary>
    private bool _isCollider = false; //是否撞击别的球
    private Vector3 _hitDir;
    /// <summary>
    /// Scales power * left into _leftAddDot degrees; for example power 10 and left 0.5 give 5
    /// degrees.
    /// </summary>
    private float _leftCoef = 1f; //左右拉伸公式
    /// <summary>
    /// Fraction of _leftAddSpeed removed each physics step.
    /// </summary>
    private float _leftDamping = 0.05f; //左右阻力 速度越大 越明显
    /// <summary>
    /// Fraction of _forwardAddSpeed and _leftAddDot removed each physics step.
    /// </summary>
    private float _addSpeedDamping = 0.03f;
    private float _forwardCoef = 0.01f; //冲击力公式
    /// <summary>
    /// Extra speed along _forwardSpeedDir; HitBall makes it negative when angleCoef is positive.
    /// </summary>
    private float _forwardAddSpeed = 0; //前推力
    private float _leftAddSpeed = 0;
    /// <summary>
    /// Threshold below which the forward and sideways extras are treated as zero.
    /// </summary>
    private float _stopAdd = 0.01f;
    private float _stopRotate = 1f;

    /// <summary>
    /// Degrees by which a cushion reflection is turned, keeping the sideways effect after the ball
    /// hits a wall.
    /// </summary>
    private float _leftAddDot = 0; //左右力

    /// <summary>
    /// Per-step push along _forwardSpeedDir after a ball contact, paid for out of _addSpeedUp.
    /// </summary>
    private float _colliderForwardSpeed = 0; //被撞击施加的力
    /// <summary>
    /// Budget that _colliderForwardSpeed is drained from; the push stops once the budget is no
    /// larger than the push.
    /// </summary>
    private float _addSpeedUp = 0;

    /// <summary>
    /// Seconds of simulated time since the last stop check.
    /// </summary>
    private float nTimer = 0; //计时器

    private Vector3 _forwardSpeedDir = Vector3.zero; //向前推力的方向
    private Vector3 _leftSpeedDir = Vector3.zero; //向左右推力的方向

    /// <summary>
    /// Reused payload for the goal event; it is cleared before each use.
    /// </summary>
    private Dictionary<string,object> data = new Dictionary<string, object>();

    public void Init()
    {
        base.Init();
        InitAimLIne();
        //初始化白球方向线初始化为3条
    }

    /// <summary>
    /// Unit aim direction from the last preview. Zero means no usable aim, and HitBall resets it to
    /// zero after a shot.
    /// </summary>
    public Vector3 hitDir
    {
        get { return _hitDir; }
        set { _hitDir = value; }
    }

    public void InitAimLIne()
    {
        vLineList = new List<LineRenderer>();
        _CreateLine(0);
        _CreateLine(1);
        _CreateLine(0);

        _CreateBall();
        _CreateRing();
        HideAimLine();
    }

    /// <summary>
    /// Must run before ShowAimLineToGuide draws anything, because that method indexes
    /// vGuideLine[0..2]. HideGuideLine returns early while the list is empty.
    /// </summary>
    public void InitGuide()
    {
        vGuideLine = new List<LineRenderer>();
        _CreateGuideLine(2);
        _CreateGuideLine(1);
        _CreateGuideLine(2);

        _CreateGuideBall();
        HideGuideLine();
    }


    /// <summary>
    /// forwardDamping feeds _addSpeedDamping, which decays both _forwardAddSpeed and _leftAddDot.
    /// </summary>
    public void SetWriteBallProperty(float forwardCoef, float forwardDamping, float leftCoef, float leftDamping)
    {
        this._forwardCoef = forwardCoef;
        this._addSpeedDamping = forwardDamping;
        this._leftCoef = leftCoef;
        this._leftDamping = leftDamping;
    }

    public void FireBall()
    {
        bFireBall = true;
    }

    /// <summary>
    /// Loads the bundle for the path, then instantiates its prefab. Lines are appended, so a line's
    /// index matches the order of the calls.
    /// </summary>
    private void _CreateGuideLine(int index)
    {
        string path = "Line/Line_" + index;
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(path)));
        LineRenderer line = GameObject.Instantiate(
            GameObjectHelper.GetObjectInABPaths(
                StringHelper.GetSplitAB(path),
                StringHelper.StringToSplit(path))).GetComponent<LineRenderer>();

        vGuideLine.Add(line);
    }
    private void _CreateLine(int index)
    {
        string path = "Line/Line_" + index;
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(path)));

        LineRenderer line = GameObject.Instantiate(
            GameObjectHelper.GetObjectInABPaths(
                StringHelper.GetSplitAB(path),
                StringHelper.StringToSplit(path))).GetComponent<LineRenderer>();

        vLineList.Add(line);
    }

    /// <summary>
    /// The collider is disabled and the rigidbody put to sleep, so this preview ball cannot touch
    /// real balls.
    /// </summary>
    private void _CreateGuideBall()
    {
        string path = "Ball/PreBall_17";

        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(path)));

        GameObject temp =
            GameObjectHelper.GetObjectInABPaths(
                StringHelper.GetSplitAB(path),
                StringHelper.StringToSplit(path));
        guideBall = GameObject.Instantiate(temp);
        guideBall.GetComponent<SphereCollider>().enabled = false;
        guideBall.GetComponent<Rigidbody>().Sleep();
        guideBall.SetActive(false);
        guideVirBall = guideBall.GetComponent<VirtaulBall>();
    }
    /// <summary>
    /// Same prefab as the guide ball, but its collider and rigidbody are not changed here.
    /// </summary>
    private void _CreateBall()
    {
        string path = "Ball/PreBall_17";
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(path)));

        GameObject temp =
            GameObjectHelper.GetObjectInABPaths(
                StringHelper.GetSplitAB(path),
                StringHelper.StringToSplit(path));
        virtualBall = GameObject.Instantiate(temp);
        virtualBall.SetActive(false);
        virBall = virtualBall.GetComponent<VirtaulBall>();
    }

    private void _CreateRing()
    {
        string path = "Particle/ring";
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(path)));

        GameObject temp =
            GameObjectHelper.GetObjectInABPaths(
                StringHelper.GetSplitAB(path),
                StringHelper.StringToSplit(path));
        freeBallRing = GameObject.Instantiate(temp);
        freeBallRing.SetActive(false);
    }

    public void RingShow()
    {
        freeBallRing.transform.position = this.transform.position;
        freeBallRing.SetActive(true);
    }

    /// <summary>
    /// Moves the ring to the ball before hiding it, so the next RingShow starts from the current
    /// position as well.
    /// </summary>
    public void RingHide()
    {
        freeBallRing.transform.position = this.transform.position;
        freeBallRing.SetActive(false);
    }

    /// <summary>
    /// Worked example: power 10, angleCoef 0.5, forward 0.5, left 0 gives speed 8, _addSpeedUp 1.5,
    /// _colliderForwardSpeed 0.25 (with the default _forwardCoef 0.01) and _forwardAddSpeed -0.025.
    /// The extras are set only when their inputs are non-zero.
    /// </summary>
    public void HitBall(float power,Vector3 dir,float forward,float left,float angleCoef)
    {
        if (hitDir == Vector3.zero)
            return;

        HideAimLine();
        HideGuideLine();
        isBallStop = false;
        
        // angleCoef removes up to 40% of power; for example 10 - 0.5*10*0.4 = 8.
        speed = power - (angleCoef * power * 0.4f);
        
        // The collision push stays off until a real ball contact sets this flag again.
        _isCollider = false;
        if (Mathf.Abs(forward) > 0)
        {
            _addSpeedUp = power * forward * 0.3f;
            _colliderForwardSpeed = power * _forwardCoef * forward * 5f;
            _forwardSpeedDir = hitDir;
        }
        
        if (Mathf.Abs(angleCoef) > 0 && Mathf.Abs(left) < 0.7f)
        {
            // (1 - forward)/2 maps forward from -1..1 onto 1..0, so the correction shrinks as
            // forward grows.
            float temp = (1 - forward) / 2;
            _forwardAddSpeed = power * _forwardCoef * temp * angleCoef * -2;
        }
        
        if (Mathf.Abs(left) > 0)
        {
            _leftAddDot = power * _leftCoef * left;
            if (Mathf.Abs(angleCoef) > 0)
            {
                _leftAddSpeed = power * 0.03f*left * angleCoef;
            }
            
            // Turning -90 degrees about Y maps hitDir (0,0,1) to (-1,0,0), a horizontal
            // perpendicular for the sideways push.
            _leftSpeedDir = Quaternion.AngleAxis(-90, Vector3.up) * hitDir;
        }
        
        moveDir = hitDir;
        ballRgb.velocity = hitDir * speed;
        // Cleared so that a second call without a fresh preview returns at once.
        hitDir = Vector3.zero;
    }

    /// <summary>
    /// Pairs two impulses per ID. The first call for an ID stores its force; the second sums it
    /// with the stored force, flattens the result and applies it as velocity. OnCollisionEnter
    /// calls this on both balls, each with the other's collider ID. Example: stored (1,0,0) plus
    /// (0,0,1) gives speed 1.414 and moveDir (0.707,0,0.707).
    /// </summary>
    public void AddForceToBall(Vector3 force,int id)
    {
        if (!HasCollider(id))
        {
            _vColliderIdList.Add(id);
            if (_vForceMap.ContainsKey(id))
            {
                _vForceMap[id] = force;
            }
            else
            {
                _vForceMap.Add(id, force);
            }
        }
        else
        {
            Vector3 temp = _vForceMap[id] + force;
            // Drops vertical drift so the ball stays on the table plane.
            temp.y = 0;
            speed = temp.magnitude;
            moveDir = temp.normalized;
            ballRgb.velocity = temp;

            _vColliderIdList.Remove(id);
            _vForceMap.Remove(id);
            // Results under 0.1 are not recorded as finished contacts.
            if(temp.magnitude >= 0.1f)
                _vColliderOverList.Add(id);
        }
    }


    /// <summary>
    /// Same geometry as ShowAimLine, but it draws with the guide set and stores no prediction. A
    /// hit on any tag other than Ball, Wall or Hole draws nothing.
    /// </summary>
    public void ShowAimLineToGuide(Vector3 dir, float count)
    {
        HideGuideLine();
        RaycastHit hit = new RaycastHit();
        if (ballRgb.SweepTest(dir, out hit))
        {
            if (hit.collider.tag == "Ball")
            {
                // hit.point lies on the target's surface; stepping back one radius along the
                // normal gives the cue ball's centre at contact.
                Vector3 temp = hit.point + hit.normal * ballCollider.radius;
                hitDir = (temp - transform.position).normalized;
                Vector3 temp2 = VectorHelper.ToVector3(temp.x - transform.position.x, 0,
                    temp.z - transform.position.z);
                LineRenderer line = vGuideLine[0];
                // Raised 0.03 above the table. Point 1 is given as an offset from the cue ball,
                // not as a world position.
                line.transform.position = VectorHelper.ToVector3(transform.position.x, 0.03f, transform.position.z);
                line.SetPosition(1, temp2);
                line.gameObject.SetActive(true);

                guideBall.transform.position = temp;
                guideBall.SetActive(true);

                // Horizontal direction from the contact point to the target's centre, which is the
                // direction the struck ball takes.
                Vector3 collider_dir = VectorHelper
                    .ToVector3(hit.transform.position.x - hit.point.x, 0, hit.transform.position.z - hit.point.z)
                    .normalized;
                float angle = Vector3.SignedAngle(dir, collider_dir, Vector3.up);
                float absA = Mathf.Abs(angle);

                // Folds the cut angle into 0..90 for the sin/cos split.
                if (absA > 90)
                    absA = 180 - absA;
                float temp_reflect_angle;
                if (angle > 0)
                    temp_reflect_angle = angle - 90;
                else
                    temp_reflect_angle = angle + 90;


                float radian = absA * Mathf.PI / 180;
                float sin = Mathf.Sin(radian);
                float cos = Mathf.Cos(radian);

                // Turning dir by angle ∓ 90 leaves it perpendicular to collider_dir; for example
                // angle 30 turns dir by -60.
                Vector3 reflectVector = Quaternion.AngleAxis(temp_reflect_angle, Vector3.up) * dir;

                float coliderCount = sin * count;
                float ballCount = cos * count;

                RaycastHit ballHit;
                if (hit.rigidbody != null)
                {
                    RaycastHit ballHit2 = new RaycastHit();
                    if (hit.rigidbody.SweepTest(collider_dir, out ballHit2))
                    {
                        Vector3 tempVetor2 = ballHit2.point + ballHit2.normal * ballCollider.radius;
                        Vector3 tempVetor3 = VectorHelper.ToVector3(tempVetor2.x - hit.transform.position.x, 0,
                            tempVetor2.z - hit.transform.position.z);
                        if (tempVetor3.magnitude > ballCount)
                        {
                            tempVetor3 = tempVetor3.normalized * ballCount;
                        }

                        LineRenderer oneLine = vGuideLine[1];
                        oneLine.transform.position = VectorHelper
                            .ToVector3(hit.transform.position.x, 0.03f, hit.transform.position.z);
                        oneLine.SetPosition(1, tempVetor3);
                        oneLine.gameObject.SetActive(true);
                    }
                }

                // The cue's deflection line shows only if something lies within 5 units along
                // reflectVector.
                if (Physics.Raycast(temp, reflectVector, out ballHit, 5))
                {
                    Vector3 temp3 = ballHit.point + ballHit.normal * ballCollider.radius;
                    Vector3 temp5 = VectorHelper.ToVector3(temp3.x - temp.x, 0, temp3.z - temp.z);
                    if (temp5.magnitude > coliderCount)
                    {
                        temp5 = temp5.normalized * coliderCount;
                    }

                    LineRenderer twoLine = vGuideLine[2];
                    twoLine.transform.position = VectorHelper.ToVector3(temp.x, 0.03f, temp.z);
                    twoLine.SetPosition(1, temp5);
                    twoLine.gameObject.SetActive(true);
                }
            }
            else if (hit.collider.tag == "Wall" || hit.collider.tag == "Hole")
            {
                Vector3 temp = hit.point + hit.normal * ballCollider.radius;
                hitDir = VectorHelper.ToVector3(temp.x - transform.position.x, 0f, temp.z - transform.position.z)
                    .normalized;
                Vector3 temp2 = VectorHelper.ToVector3(temp.x - transform.position.x, 0.03f,
                    temp.z - transform.position.z);
                // Cushion or pocket aim draws only on guide line 0, and only the guide ball shows
                // the end point.
                LineRenderer line = vGuideLine[0];
                line.transform.position = transform.position;
                line.SetPosition(1, temp2);
                line.gameObject.SetActive(true);

                guideBall.transform.position = temp;
                guideBall.SetActive(true);
                return;
            }
        }

    }
    
    public void ShowAimLine(Vector3 dir, float count)
    {
        HideAimLine();
        RaycastHit hit = new RaycastHit();
        if (ballRgb.SweepTest(dir, out hit))
        {
            if (hit.collider.tag == "Ball")
            {
                Vector3 temp = hit.point + hit.normal * ballCollider.radius;
                hitDir = (temp - transform.position).normalized;
                Vector3 temp2 = VectorHelper.ToVector3(temp.x - transform.position.x, 0, temp.z - transform.position.z);
                LineRenderer line = vLineList[0];
                line.transform.position = VectorHelper.ToVector3(transform.position.x, 0.03f, transform.position.z);
                line.SetPosition(1, temp2);
                line.gameObject.SetActive(true);

                virtualBall.transform.position = temp;
                virtualBall.SetActive(true);

                Vector3 collider_dir =
                    VectorHelper.ToVector3(hit.transform.position.x - hit.point.x, 0,
                            hit.transform.position.z - hit.point.z)
                        .normalized;
                float angle = Vector3.SignedAngle(dir, collider_dir, Vector3.up);
                float absA = Mathf.Abs(angle);

                if (absA > 90)
                    absA = 180 - absA;

                float temp_reflect_angle;
                if (angle > 0)
                    temp_reflect_angle = angle - 90;
                else
                    temp_reflect_angle = angle + 90;

                float radian = absA * Mathf.PI / 180;

                float sin = Mathf.Sin(radian);
                float cos = Mathf.Cos(radian);

                Vector3 reflectVector = Quaternion.AngleAxis(temp_reflect_angle, Vector3.up) * dir;
                float coliderCount = sin * count;
                float ballCount = cos * count;
                
                // These three values let the actual collision reuse the previewed directions
                // instead of recomputing them from contact geometry.
                onceForceDir = collider_dir;
                onceReflectForce = reflectVector;
                _bOnce = true;
                onceID = hit.transform.GetInstanceID();
                
                RaycastHit ballHit;
                if (hit.rigidbody != null)
                {
                    RaycastHit ballHit2 = new RaycastHit();
                    if (hit.rigidbody.SweepTest(collider_dir, out ballHit2))
                    {
                        Vector3 tempVetor2 = ballHit2.point + ballHit2.normal * ballCollider.radius;
                        Vector3 tempVetor3 = VectorHelper.ToVector3(tempVetor2.x - hit.transform.position.x, 0,
                            tempVetor2.z - hit.transform.position.z);
                        // Clamps the object-ball line to its cos share of count, even when the
                        // sweep finds something farther away.
                        if (tempVetor3.magnitude > ballCount)
                        {
                            tempVetor3 = tempVetor3.normalized * ballCount;
                        }

                        LineRenderer oneLine = vLineList[1];
                        oneLine.transform.position = VectorHelper.ToVector3(hit.transform.position.x, 0.03f,
                            hit.transform.position.z);
                        oneLine.SetPosition(1, tempVetor3);
                        oneLine.gameObject.SetActive(true);
                    }
                }
                //计算白球反弹方向线的终点位置
                if (Physics.Raycast(temp, reflectVector, out ballHit, 5))
                {
                    Vector3 temp3 = ballHit.point + ballHit.normal * ballCollider.radius;
                    Vector3 temp5 = VectorHelper.ToVector3(temp3.x - temp.x, 0, temp3.z - temp.z);
                    if (temp5.magnitude > coliderCount)
                    {
                        temp5 = temp5.normalized * coliderCount;
                    }

                    LineRenderer twoLine = vLineList[2];
                    twoLine.transform.position = VectorHelper.ToVector3(temp.x, 0.03f, temp.z);
                    twoLine.SetPosition(1, temp5);
                    twoLine.gameObject.SetActive(true);
                    // Nothing follows, so the return only ends the method early.
                    return;
                }
            }
            else if (hit.collider.tag == "Wall" || hit.collider.tag == "Hole")
            {
                Vector3 temp = hit.point + hit.normal * ballCollider.radius;
                hitDir = VectorHelper.ToVector3(temp.x - transform.position.x, 0f, temp.z - transform.position.z)
                    .normalized;
                Vector3 temp2 = VectorHelper.ToVector3(temp.x - transform.position.x, 0.03f,
                    temp.z - transform.position.z);
                LineRenderer line = vLineList[0];
                line.transform.position = transform.position;
                line.SetPosition(1, temp2);
                line.gameObject.SetActive(true);

                 virtualBall.transform.position = temp;
                 virtualBall.SetActive(true);
                return;
            }
            else
            {
                // An unexpected tag draws nothing, because HideAimLine already cleared the
                // visuals.
                Debug.LogError("瞄准异常");
                return;
            }

        }
    }

    /// <summary>
    /// vLineList and virtualBall must already exist, which means InitAimLIne has run.
    /// </summary>
    public void HideAimLine()
    {
        foreach (var line in vLineList)
        {
            line.gameObject.SetActive(false);
        }
        virtualBall.SetActive(false);
    }

    public void HideGuideLine()
    {
        if (vGuideLine.Count == 0)
            return;
        foreach (var line in vGuideLine)
        {
            line.gameObject.SetActive(false);
        }

        guideBall.SetActive(false);
    }

    public void GetTestPointInfo(Vector3 dir)
    {
    }

    /// <summary>
    /// Runs once per physics step from FixedUpdate.
    /// </summary>
    public void Move()
    {
        _BallSpeedUpdate();
        _BallRotate();
    }

    protected void _BallRotate()
    {
        base._BallRotate();
    }

    //速度变化
    protected void _BallSpeedUpdate()
    {
        speed = speed * (1 - _nMoveDamping);
        _forwardAddSpeed = _forwardAddSpeed * (1 - _addSpeedDamping);
        _leftAddDot = _leftAddDot * (1 - _addSpeedDamping);
        _leftAddSpeed = _leftAddSpeed * (1 - _leftDamping);

        if (_isCollider)
        {
            // Drains the budget. With 1.5 and 0.25 the push applies for five steps, then
            // _colliderForwardSpeed is zeroed on the sixth.
            if (Mathf.Abs(_addSpeedUp) > Mathf.Abs(_colliderForwardSpeed))
            {
                _addSpeedUp -= _colliderForwardSpeed;
            }
            else
            {
                _colliderForwardSpeed = 0f;
            }
        }
        
        // Full stop only when base speed and forward extra are both small and no collision push is
        // still active.
        if (speed < _nStop && Mathf.Abs(_forwardAddSpeed) < _stopAdd)
        {
            if (!_isCollider || _colliderForwardSpeed == 0)
            {
                speed = 0;
                _isCollider = false;
                _addSpeedUp = 0;
                _colliderForwardSpeed = 0;
                _leftAddSpeed = 0;
                _leftSpeedDir = Vector3.zero;
                _vColliderOverList.Clear();
            }
        }

        if (Mathf.Abs(_forwardAddSpeed) < _stopAdd && _colliderForwardSpeed == 0)
        {
            _forwardAddSpeed = 0;
            _forwardSpeedDir = Vector3.zero;
        }

        if (Mathf.Abs(_leftAddSpeed) < _stopAdd)
        {
            _leftAddSpeed = 0;
            _leftSpeedDir = Vector3.zero;
        }

        // Keeps the direction the physics engine produced and replaces only the magnitude.
        Vector3 temp = ballRgb.velocity.normalized;

        // A stopped ball with no active push is frozen, including its spin.
        if (speed == 0)
        {
            if (!_isCollider || _colliderForwardSpeed == 0)
            {
                colliderBallNum = 0;
                ballRgb.velocity = Vector3.zero;
                ballRgb.angularVelocity = Vector3.zero;
                return;
            }
        }
        
        Vector3 cover = Vector3.zero;
        if(_isCollider)
            cover = _forwardSpeedDir * _colliderForwardSpeed;

        //撞击后的速度
        Vector3 temp2 = temp * speed + _forwardAddSpeed * _forwardSpeedDir + _leftAddSpeed * _leftSpeedDir + cover;
        // speed absorbs the extras, so they also carry into the next step's base speed.
        speed = temp2.magnitude;
        moveDir = temp2.normalized;

        ballRgb.velocity = temp2;
    }

    
    //反弹指向墙的垂直线
    protected void OnCollisionEnter(Collision collision)
    {
        // Read before the ground check; the contact normal is needed only for walls.
        ContactPoint contactPoint = collision.contacts[0];
        if (collision.collider.gameObject.tag == "Ground")
        {
            return;
        }

        if (collision.collider.tag == "Wall")
        {
            Debug.Log("------> collider wall");
            speed = speed - speed * _nWallDamping;
            _forwardAddSpeed = 0;
            _forwardSpeedDir = Vector3.zero;
            Vector3 temp = moveDir;

            // Below 90 degrees the ball already travels away from the cushion, so the physics
            // result is kept.
            float angle = Vector3.SignedAngle(temp, contactPoint.normal, Vector3.up);

            if (Mathf.Abs(angle) < 90)
            {
                return;
            }

            // Drops the sideways turn if it would bend the bounce 90 degrees or more from the wall
            // normal, which would aim the ball back into the wall.
            if (Mathf.Abs(Vector3.SignedAngle(Vector3.Reflect(temp, contactPoint.normal), contactPoint.normal, Vector3.up) - _leftAddDot) >= 90)
            {
                _leftAddDot = 0;
            }

            Vector3 temp2 = Vector3.Reflect(temp, contactPoint.normal);

            if (Mathf.Abs(_leftAddDot) > 0.1)
            {
                temp2 = Quaternion.AngleAxis(_leftAddDot, Vector3.up) * temp2;
            }

            // Only the direction matters here, because the next _BallSpeedUpdate normalizes
            // velocity and rescales it by speed.
            ballRgb.velocity = temp2;
            moveDir = temp2;
        }


        if (collision.collider.tag == "Ball")
        {
            BallBase otherBall = collision.gameObject.GetComponent<BallBase>();
            speed = speed - speed * _nColliderDamping;
            Vector3 temp = moveDir;


            //撞击后事件
            float volume = speed / 5;
            FightMusicManager.GetInstance().Play("GameMusic/BallCollider",volume);
            //激活施加给别的球的力
            _isCollider = true;

            //如果真实撞击的id是之前预判的 是则用预判时的计算力来添加
            if (onceID == collision.transform.GetInstanceID())
            {
                // Splits speed by the angle between the actual motion and the previewed push. With
                // speed 4 at 60 degrees, the other ball gets 2 and this ball 3.46 along
                // onceReflectForce.
                float c_angle = Vector3.SignedAngle(temp, onceForceDir, Vector3.up);
                float absS = Mathf.Abs(c_angle);
                float radian = absS * Mathf.PI / 180;
                float sin = Mathf.Sin(radian);
                float cos = Mathf.Cos(radian);
                
                float force = cos * speed;
                Debug.Log("------> add foce " + force);
                Vector3 forState = cos * speed * onceForceDir;
                Vector3 reflect = sin * speed * onceReflectForce;
                //施加碰撞的力
                otherBall.AddForceToBall(forState, ballCollider.GetInstanceID());
                // Each ball receives one call from its own handler and one from the other's. The
                // IDs are collider instance IDs, so both calls pair up.
                AddForceToBall(reflect, collision.collider.GetInstanceID());
                moveDir = onceReflectForce;
                //reset
                onceID = -1;
                onceForceDir = VectorHelper.ToVector3(0, 0, 0);
                onceReflectForce = VectorHelper.ToVector3(0, 0, 0);

                if (bFireBall)
                {
                    bFireBall = false;
                    otherBall.isFire = true;
                }
            }
            else
            {
                _forwardAddSpeed = 0;
                _forwardSpeedDir = Vector3.zero;
                // Without a matching preview, the push direction is computed live from the
                // centre-to-centre line.
                Vector3 temp2 = (collision.transform.position - transform.position).normalized;
                float angle = Vector3.SignedAngle(temp, temp2, Vector3.up);
                float absA = Mathf.Abs(angle);

                // A ball more than 90 degrees off the motion is behind; it gets no push and this
                // ball keeps its full speed.
                if (absA > 90)
                {
                    otherBall.AddForceToBall(Vector3.zero, ballCollider.GetInstanceID());
                    AddForceToBall(speed * temp, collision.collider.GetInstanceID());

                    return;
                }

                float temp_reflect_angle;
                if (angle > 0)
                    temp_reflect_angle = angle - 90;
                else
                    temp_reflect_angle = angle + 90;


                float radian = absA * Mathf.PI / 180;
                float sin = Mathf.Sin(radian);
                float cos = Mathf.Cos(radian);

                Vector3 reflectVector = Quaternion.AngleAxis(temp_reflect_angle, Vector3.up) * temp;

                float force = cos * speed;
                Debug.Log("------> add foce " + force);
                Vector3 forState = cos * speed * temp2;
                Vector3 reflect = sin * speed * reflectVector;
                //施加碰撞的力
                otherBall.AddForceToBall(forState, ballCollider.GetInstanceID());
                AddForceToBall(reflect, collision.collider.GetInstanceID());
                moveDir = reflectVector;

                if (bFireBall)
                {
                    bFireBall = false;
                    otherBall.isFire = true;
                }
                //reset
                onceID = -1;
                onceForceDir = VectorHelper.ToVector3(0, 0, 0);
                onceReflectForce = VectorHelper.ToVector3(0, 0, 0);
            }
            
        }

        // Cleared after every non-ground collision, including walls, so a prediction applies only
        // if its ball is the first thing struck.
        onceID = -1;
        onceForceDir = VectorHelper.ToVector3(0, 0, 0);
        onceReflectForce = VectorHelper.ToVector3(0, 0, 0);
    }

    private void OnCollisionExit(Collision collision)
    {
        base.OnCollisionExit(collision);
        if (collision.collider.tag == "Ball")
        {
            //防止只撞到球沿 导致的错误假吸引
            if (bFireBall)
            {
                bFireBall = false;
            }
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        // Stops the ball and sends the ball number, pocket name, collided-ball count and Lua ID to
        // the Lua callback, then deactivates the ball.
        if (other.tag == "Hole")
        {
            Debug.Log("------> debug on ddd " + other.name + "  ball:" + _nBallNum);
            ballRgb.velocity = Vector3.zero;
            speed = 0;
            data.Clear();
            data.Add("ball",_nBallNum);
            data.Add("goal",other.name);
            data.Add("collider_obj_num",colliderBallNum);
            data.Add("id",_luaId);
            string eventData =
                JsonHelper.ToJson(data);
            APP.EventManager.CallLuaFunc("callback_goal_event_message",eventData);
            this.gameObject.SetActive(false);
        }
    }

    protected void _BallIsStop()
    {
        // Adds a fixed 0.017 per call instead of the real step time. It takes 18 calls (about
        // 0.306) to pass 0.3.
        nTimer += 0.017f;
        if (nTimer > 0.3f)
        {
            nTimer = 0f;
            // Unity's Vector3 == tolerates tiny differences. Because lastPos starts at zero, the
            // first sample compares against the origin.
            if (lastPos == base.transform.position)
            {
                isBallStop = true;
            }
            else
            {
                isBallStop = false;
            }

            lastPos = base.transform.position;
        }
        
    }
    
    private void Start()
    {
        Init();
    }

    private void FixedUpdate()
    {
        // Speed is updated before the stop check, so the check sees this step's movement.
        Move();
        _BallIsStop();
    }

    private Vector3 lastPos = VectorHelper.ToVector3(0, 0, 0);

    private void Update()
    {
    }
}
