/*
 * Creates and manages one scene object and exposes it to Lua by its id. Initialize loads the
 * object from an asset bundle, while InitializeCustom adopts an existing one. Initialize also sets
 * the tag and layer, links any NumBall component back to this wrapper, and attaches a collision or
 * trigger listener to Ball-tagged objects that have no Rigidbody. It then hides the desk particles
 * and registers Update on GameLoop, so the separate effects container follows the object every
 * frame. Hits from Bowling-tagged colliders, and Ground hits once enabled, are reported to the Lua
 * function callback_bowling_obstacle_collision. Dispose unregisters Update and destroys both
 * objects.
 */
using UnityEngine;

public class FightObstacle : System.IDisposable
{
    private GameObject obstacle;
    private GameObject effects;
    private NumBall numBall;
    private Animator animator;
    private Rigidbody obstacleRigidbody;   //障碍物的刚体
    private int id = 0;//物体的ID

    private float excursion = 0f;///偏移量
    private TriggerEvent triggerEvent;
    private CollisionEvent collisionEvent;
    private BoxCollider boxCollider;

    private CapsuleCollider capsuleCollider;

    /// <summary>
    /// Only Ground collisions check this flag, and Bowling hits are reported either way. Initialize
    /// resets it to false, and SetCanCollision sets it.
    /// </summary>
    private bool canCollision = false;

    

    /// <summary>
    /// game_model is an asset path that StringHelper splits into a bundle part and an object path,
    /// and the bundle is loaded before the lookup. If the prefab is missing, the method logs and
    /// returns before anything else is set up, so no object, effects container or Update handler
    /// exists afterwards.
    /// </summary>
    public void Initialize(int _id,string game_model, float x = 0f, float y = 0f, float z = 0f, float face_x = 0, float face_y = 0, float face_z = 0, string obstacle_tag = "Obstacle")
    {
        id = _id;
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(game_model)));
        GameObject obj = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(game_model), StringHelper.StringToSplit(game_model));
        if (obj == null)
        {
            Debug.LogError("FightObstacle.Initialize: game_model:" + game_model + " 为空");
            return;
        }
        obstacle = GameObject.Instantiate(obj, VectorHelper.ToVector3(x, y, z), Quaternion.identity);
        // Example: a clone named "Rock(Clone)" with id 7 is renamed "Rock(7)".
        obstacle.name = obstacle.name.Replace("(Clone)", string.Format("({0})", id));
        obstacle.transform.eulerAngles = VectorHelper.ToVector3(face_x, face_y, face_z);
        // The same string serves as the tag and as the layer name. It must be set before
        // AddColliderOrTrigger and the later tag checks, which branch on "Ball" and "Wall".
        ChangeTag(obstacle_tag);
        obstacle.TryGetComponent(out boxCollider);
        ChangeLayer(obstacle_tag);

        // Only objects that carry NumBall get the back-reference. GetBallNum and GotoGoal rely on
        // this component being present.
        if (obstacle.TryGetComponent<NumBall>(out numBall))
        {
            numBall._luaId = _id;
            numBall.fightObs = this;
        }


        AddColliderOrTrigger();
        canCollision = false;

        InitDeskParticle();

        // Each Initialize call adds one handler and Dispose removes one. Calling Initialize twice
        // on the same instance would therefore register Update twice.
        GameLoop.onUpdate += Update;

        // The effects container is a separate root object, not a child of the obstacle. Update
        // copies the obstacle's position into it every frame, but its rotation is not followed.
        effects = new GameObject();
        effects.name = obstacle.name + "_effect_list";
    }

    /// <summary>
    /// Deactivates every child under the "particle" child. If there is no such container, there is
    /// nothing to do. ShowDeskParticle later enables the children one at a time.
    /// </summary>
    public void InitDeskParticle()
    {
        if (obstacle.transform.Find("particle") == null)
        {
            return;
        }
        Transform trans = obstacle.transform.Find("particle");

        for (int i = 0; i < trans.childCount; i++)
        {
            trans.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only Wall-tagged objects have holes, and any other tag gives 0. For a wall, the count is the
    /// number of children under "aim", so that child must exist. GetAllHolePos reads the same
    /// children.
    /// </summary>
    public int GetDeskHoleCount()
    {
        int num = 0;
        if (obstacle.tag != "Wall")
        {
            return num;
        }
        Transform trans = obstacle.transform.Find("aim");
        return trans.childCount;
    }

    /// <summary>
    /// Effects are cached by name under the effects container. The first call for a name loads
    /// "Particle/&lt;name&gt;" and places the instance at the container origin, and later calls
    /// replay that same instance. Objects not tagged Ball ignore the call.
    /// </summary>
    public void PlayParticle(string name)
    {

        if (obstacle.tag != "Ball")
        {
            return;
        }
        Transform parent = null;
        parent = effects.transform.Find(name);
        if (parent == null)
        {

            string taril = "Particle/" + name;
            APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(taril)));
            GameObject TarilObj = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(taril), StringHelper.StringToSplit(taril));
            parent = GameObject.Instantiate(TarilObj).transform;
            parent.name = name;

            parent.parent = effects.transform;

            parent.localPosition = new Vector3(0, 0, 0);

        }
        parent.gameObject.GetComponent<ParticleSystem>().Play();
    }


    /// <summary>
    /// The child name is the particle name with the hole index appended. For example, "glow" with
    /// index 2 looks up "glow2", which must exist under "particle".
    /// </summary>
    public void ShowDeskParticle(int holeIndex, string particleName)
    {
        if (obstacle.transform.Find("particle") == null)
        {
            return;
        }
        Transform trans = obstacle.transform.Find("particle");
        GameObject slcParticle = trans.Find(particleName + holeIndex).gameObject;
        ParticleSystem ps = slcParticle.GetComponent<ParticleSystem>();
        slcParticle.SetActive(true);
        ps.Play();
    }

    /// <summary>
    /// Reverses ShowDeskParticle by deactivating the same named child.
    /// </summary>
    public void HideDeskParticle(int holeIndex, string particleName)
    {
        if (obstacle.transform.Find("particle") == null)
        {
            return;
        }
        Transform trans = obstacle.transform.Find("particle");
        GameObject slcParticle = trans.Find(particleName + holeIndex).gameObject;
        ParticleSystem ps = slcParticle.GetComponent<ParticleSystem>();
        slcParticle.SetActive(false);
    }

    /// <summary>
    /// Unlike PlayParticle, this has no tag check and no cache, so each call adds another instance
    /// under the effects container. A missing prefab is only logged.
    /// </summary>
    public void AddEffectBall(string TarilPath)
    {
        string taril = "Particle/" + TarilPath;
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(taril)));
        GameObject TarilObj = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(taril), StringHelper.StringToSplit(taril));
        if (TarilObj)
        {
            GameObject neweffect = GameObject.Instantiate(TarilObj, effects.transform);
            neweffect.transform.parent = effects.transform;
        }
        else
        {
            Debug.LogError("taril prefabs is null");
        }

    }

    /// <summary>
    /// Objects not tagged Ball, and balls that are inactive in the hierarchy, count as stopped.
    /// Otherwise the result is NumBall's isBallStop flag.
    /// </summary>
    public bool IsStop()
    {
        if (obstacle.tag != "Ball")
        {
            return true;
        }
        if (!numBall.gameObject.activeInHierarchy)
        {
            return true;
        }
        bool stop = false;
        if (numBall.isBallStop)
        {
            stop = true;
        }
        return stop;
    }

    public int GetBallNum()
    {
        return numBall._nBallNum;
    }

    public void GotoGoal(float delay)
    {
        
        numBall.GotoGoal(delay);
    }

    /// <summary>
    /// Copies the move, ball and wall damping and the stop value onto NumBall. Objects not tagged
    /// Ball ignore the call.
    /// </summary>
    public void SetBallProperty(float moveDamping, float ballDamping, float wallDamping, float nStop)
    {

        if (obstacle.tag != "Ball")
        {
            return;
        }
        numBall.nMoveDamping = moveDamping;
        numBall.nColliderDamping = ballDamping;
        numBall.nWallDamping = wallDamping;
        numBall.nStop = nStop;
    }

    public void SetCanCollision(bool isCollision)
    {
        canCollision = isCollision;
    }

    public GameObject CreateBallIcon(string game_model)
    {
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(game_model)));
        GameObject obj = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(game_model), StringHelper.StringToSplit(game_model));
        if (obj == null)
        {
            Debug.LogError("FightObstacle.Initialize: game_model:" + game_model + " 为空");
            return null;
        }
        GameObject icon = GameObject.Instantiate(obj);
        icon.transform.position = VectorHelper.ToVector3(obstacle.transform.position.x, 5f, obstacle.transform.position.z);
        icon.name = icon.name.Replace("(Clone)", string.Format("({0})", id));

        return icon;
    }

    public void ChangeBallIcon(GameObject obj,string iconName)
    {
        if (obj.TryGetComponent<SpriteRenderer>(out var renderer))
        {
            APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(iconName)));
            Sprite sprite = GameObjectHelper.GetTextureInABPaths(StringHelper.GetSplitAB(iconName), StringHelper.StringToSplit(iconName)).GetSprite(StringHelper.StringToSplit(iconName)[0]);
            renderer.sprite = sprite;
        }
    }

    public void ChangeBallMaterial(string ballMaterial)
    {
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(ballMaterial)));
        Material mat = GameObjectHelper.GetMaterialInABPaths(StringHelper.GetSplitAB(ballMaterial), StringHelper.StringToSplit(ballMaterial));
        obstacle.GetComponent<MeshRenderer>().material = mat;
    }

    /// <summary>
    /// Only objects without a Rigidbody and tagged "Ball" get an event component. A trigger
    /// collider gets a TriggerEvent; otherwise it gets a CollisionEvent. The own collider is used
    /// before a child's.
    /// </summary>
    private void AddColliderOrTrigger()
    {
        if (obstacle.TryGetComponent<Rigidbody>(out obstacleRigidbody) == false)
        {
            if (obstacle.tag == "Ball")
            {
                Collider col = obstacle.GetComponent<Collider>();
                if (col == null)
                {
                    col = obstacle.GetComponentInChildren<Collider>();
                }
                if (col != null && col.isTrigger)
                {
                    triggerEvent = col.gameObject.AddComponent<TriggerEvent>();
                    triggerEvent.id = id;
                    // The id stored on the component is what other obstacles' OnCollisionEnter and
                    // OnTriggerEnter read as obsId when this object hits them.
                    triggerEvent.onEnterAction = this.OnTriggerEnter;
                }
                else
                {
                    collisionEvent = col.gameObject.AddComponent<CollisionEvent>();
                    collisionEvent.id = id;
                    collisionEvent.onEnterAction = OnCollisionEnter;
                }
            }
        }
    }

    /// <summary>
    /// Branches on the other collider's tag. For Bowling, the other id comes from a CollisionEvent
    /// on the other object, or 0 if it has none, and Lua receives (other id, own id). Ground hits
    /// send 0 as the other id, and only while canCollision is true.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {

        switch (collision.collider.tag)
        {
            case "Bowling":
                CollisionEvent collisionEvent = collision.gameObject.GetComponent<CollisionEvent>();
                int obsId = 0;
                if (collisionEvent != null)
                {
                    obsId = collisionEvent.id;
                }
                APP.EventManager.CallLuaFunc("callback_bowling_obstacle_collision", obsId, this.id);
                break;
            case "Ground":
                if (canCollision)
                {
                    APP.EventManager.CallLuaFunc("callback_bowling_obstacle_collision", 0, this.id);
                }
                    
                break;
            default:
                break;
        }
        
    }

    /// <summary>
    /// Returns null rather than an empty list for objects not tagged Wall, so callers must check
    /// for null. Otherwise it returns the world positions of the children under "aim", in child
    /// order.
    /// </summary>
    public System.Collections.Generic.List<Vector3> GetAllHolePos()
    {
        if(obstacle.tag != "Wall")
        {
            return null;
        }
        System.Collections.Generic.List<Vector3> alist = new System.Collections.Generic.List<Vector3>();
        Transform trans = obstacle.transform.Find("aim");
        for (int i = 0; i < trans.childCount; i++)
        {
            Transform target = trans.GetChild(i);
            alist.Add(target.position);
        }
        return alist;
    }

    /// <summary>
    /// Adopts an existing object instead of loading one. It skips NumBall linking, desk particles,
    /// the effects container and Update registration. A null object leaves the instance unchanged.
    /// </summary>
    public void InitializeCustom(GameObject Obj, int _id,string obstacle_tag = "Obstacle") {
        if (Obj == null)
        {
            return;
        }
        id = _id;
        obstacle = Obj;
        ChangeTag(obstacle_tag);
        obstacle.TryGetComponent(out boxCollider);
        ChangeLayer(obstacle_tag);

        AddColliderOrTrigger();
    }

    public void SetPosition(float x = 0, float y = 0, float z = 0)
    {
        obstacle.transform.position = VectorHelper.ToVector3(x, y, z);
    }
    public void SetEulerAngles(float x = 0, float y = 0, float z = 0)
    {
        obstacle.transform.eulerAngles = VectorHelper.ToVector3(x, y, z);
    }
    public void SetScale(float x = 0, float y = 0, float z = 0)
    {
        obstacle.transform.localScale = VectorHelper.ToVector3(x, y, z);
    }

    public Vector3 GetPosition()
    {
        // Unity's bool conversion also treats a destroyed object as missing, so after Dispose this
        // returns Vector3.zero.
        if (obstacle)
        {
            return obstacle.transform.position;
        }
        return Vector3.zero;
    }

    public GameObject GetGameObject()
    {
        return obstacle;
    }

    public int GetId()
    {
        return id;
    }

    public void SetObstacleExcursion(float excursion)
    {
        this.excursion = excursion;
    }

    /// <summary>
    /// Degrees between the object's local up axis and world up: 0 when upright, 90 when lying on
    /// its side, up to 180 when upside down.
    /// </summary>
    public float GetAngleWithWorld()
    {
        return Vector3.Angle(obstacle.transform.up, Vector3.up);
    }

    /// <summary>
    /// If the other object has both components, the CollisionEvent id wins because it is checked
    /// last. With neither component, the other id is 0.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        switch (other.tag)
        {
            case "Bowling":
                TriggerEvent triggerEvent = other.gameObject.GetComponent<TriggerEvent>();
                CollisionEvent collisionEvent = other.gameObject.GetComponent<CollisionEvent>();
                int obsId = 0;
                if (triggerEvent != null)
                {
                    obsId = triggerEvent.id;
                }
                if (collisionEvent != null)
                {
                    obsId = collisionEvent.id;
                }
                APP.EventManager.CallLuaFunc("callback_bowling_obstacle_collision", obsId, this.id);
                break;
            default:
                break;
        }
    }

    public void PlayAnimation(string animationName)
    {
        // The Animator is looked up once on first use and cached after that.
        if (animator == null)
        {
            animator = obstacle.GetComponent<Animator>();
        }
        animator.Play(animationName);
    }

    /// <summary>
    /// Update is unregistered before the objects are destroyed, so it never runs on them. After
    /// that, fields set to null make GetPosition return zero.
    /// </summary>
    public void Dispose()
    {
        triggerEvent = null;
        GameLoop.onUpdate -= Update;
        GameObject.Destroy(effects);
        GameObject.Destroy(obstacle);
        obstacle = null;
        effects = null;
    }

    public void SetTrigger(bool isTrigger)
    {
        Collider col = obstacle.GetComponent<Collider>();
        if (col == null)
        {
            col = obstacle.GetComponentInChildren<Collider>();
        }
        // Mesh colliders are made convex first, because Unity only allows a mesh collider to be a
        // trigger when it is convex.
        if (col.GetType() == typeof(MeshCollider))
        {
            ((MeshCollider)col).convex = true;
        }
        col.isTrigger = isTrigger;
    }

    public bool IsAvtive()
    {
        return obstacle.activeSelf;
    }

    //避免OnCollision与OnTrigger冲突
    public void ChangeLayer(string targetLayer)
    {
        // NameToLayer returns -1 for an unknown name, and then nothing changes. Only the object
        // and its direct children are moved to the layer, not deeper descendants.
        if (LayerMask.NameToLayer(targetLayer) == -1)
        {
            Debug.Log("Layer中不存在,请手动添加LayerName");
            return;
        }
        obstacle.layer = LayerMask.NameToLayer(targetLayer);
        foreach (Transform child in obstacle.transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer(targetLayer);
        }
    }

    public void ChangeTag(string tagName)
    {
        obstacle.tag = tagName;
    }

    public Rigidbody GetRigidbody()
    {
        return obstacleRigidbody;
    }

    public void ClearSpeed()
    {
        if (obstacleRigidbody)
        {
            obstacleRigidbody.angularVelocity = Vector3.zero;
            obstacleRigidbody.velocity = Vector3.zero;
        }
        
    }

    /// <summary>
    /// Returns the four bottom-face corners of the box collider in world space, at -half.y from its
    /// center. Without a box collider, all four entries are Vector3.zero. Example: size (2,1,4)
    /// with center zero gives local corners (±1,-0.5,±2) before TransformPoint.
    /// </summary>
    public Vector3[] GetColliderRect()
    {
        Vector3[] rects = new Vector3[4];

        if (!boxCollider)
        {
            return rects;
        }

        Vector3 half = boxCollider.size / 2;

        //碰撞体底面顶点坐标
        Vector3 vec3_1 = obstacle.transform.TransformPoint(boxCollider.center + new Vector3(half.x, -half.y, half.z));
        Vector3 vec3_2 = obstacle.transform.TransformPoint(boxCollider.center + new Vector3(-half.x, -half.y, half.z));
        Vector3 vec3_3 = obstacle.transform.TransformPoint(boxCollider.center + new Vector3(half.x, -half.y, -half.z));
        Vector3 vec3_4 = obstacle.transform.TransformPoint(boxCollider.center + new Vector3(-half.x, -half.y, -half.z));
        rects[0] = vec3_1;
        rects[1] = vec3_2;
        rects[2] = vec3_3;
        rects[3] = vec3_4;
        return rects;
    }

    private void Update()
    {
        if (effects)
        {
            effects.transform.position = obstacle.transform.position;
        }
        
    }


}
