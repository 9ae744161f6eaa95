/*
 * Collects helpers for converting between screen, UI and world coordinates, raycasting from the
 * fight camera, aiming shots, managing the FairyGUI panel lifecycle, placing 3D models inside UI
 * objects, running DOTween tweens and querying physics. Panels are cached in panelDict by name:
 * CreateUIToPanel builds or reactivates one, and HidePanel hides or destroys it. Tween helpers
 * that take a callback name first register that Lua function with EventManager, then call it
 * through EventManager on completion. Screen conversions flip y between Unity's bottom-left origin
 * and the top-left origin FairyGUI uses.
 */
using DG.Tweening;
using FairyGUI;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIManager可以用于创建UI和显示UI
/// </summary>
public class UIManager : Singleton<UIManager>
{
    public Dictionary<string, NTexture> _textureDict = new Dictionary<string, NTexture>();
    /// <summary>
    /// Every tween made by TweenDOValue writes to this one field, so two running at once overwrite
    /// each other.
    /// </summary>
    public float TweenValue;

    /// <summary>
    /// 已经创建出来的UI字典
    /// </summary>
    private Dictionary<string, UIPanel> panelDict = new Dictionary<string, UIPanel>();

    Sequence sequence = DOTween.Sequence();

    /// <summary>
    /// Holds the current ball renderer. RenderBowlingTexture releases it before creating the next,
    /// so at most one is held at a time.
    /// </summary>
    private RenderBowlingImage _renderImage;

    /// <summary>
    /// 全局位置转局部位置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2 GlobalToLocal(float x, float y)
    {
        return GRoot.inst.GlobalToLocal(new Vector2(x, y));
    }

    /// <summary>
    /// 局部位置转全局位置
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2 LocalToGlobal(float x, float y)
    {
        return GRoot.inst.LocalToGlobal(new Vector2(x, y));
    }

    /// <summary>
    /// 获取添加到指定节点的坐标点
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2 LocalToRoot(float x, float y)
    {
        return GRoot.inst.LocalToRoot(new Vector2(x, y), GRoot.inst);
    }

    public Vector2 AimAt(Vector3 ballPos, Vector2 pos)
    {
        // Casts through the fight camera, not Camera.main, and returns the normalised flat XZ
        // direction from ballPos to the hit point as (x, z). For example, a ball at (0,0,0) and a
        // hit at (3,1,4) give (0.6, 0.8). With no hit it returns zero.
        Ray ray = FightManager.GetInstance().GetCamera().ScreenPointToRay(pos);
        RaycastHit hit;
        Vector2 dir = Vector2.zero;
        if (Physics.Raycast(ray, out hit, int.MaxValue))
        {
            Vector3 aim = VectorHelper.ToVector3(hit.point.x - ballPos.x, 0, hit.point.z - ballPos.z);
            aim.Normalize();
            dir.x = aim.x;
            dir.y = aim.z;
        }

        return dir;
    }

    //检测是否在目标球环
    public int DetectionWriteBall(Vector2 screenPos)
    {
        Ray ray = FightManager.GetInstance().GetCamera().ScreenPointToRay(screenPos);
        int dataId = 0;
        RaycastHit hit;
        // Returns 100 when the first collider hit is tagged Ring, and 0 for a miss or any other
        // tag, so a nearer collider blocks the ring.
        if (Physics.Raycast(ray, out hit, int.MaxValue) && hit.collider.tag == "Ring")
        {
            dataId = 100;
        }

        return dataId;
    }

    public Vector3 TouchWorldPosToDesk(Vector2 screenPos)
    {
        // (-1,-1,-1) marks a miss or a first hit not tagged Ground; a hit returns the point with y
        // set to 0.1.
        Vector3 worldPos = VectorHelper.ToVector3(-1, -1, -1);
        Ray ray = FightManager.GetInstance().GetCamera().ScreenPointToRay(screenPos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, int.MaxValue) && hit.collider.tag == "Ground")
        {
            worldPos = VectorHelper.ToVector3(hit.point.x, 0.1f, hit.point.z);
        }

        return worldPos;
    }

    public Vector2 Vector2Normalized(Vector2 one)
    {
        return one.normalized;
    }

    public float V2SignedAngle(float lastX, float lastY, float dirX, float dirY)
    {
        // Returns degrees in [-180, 180], positive when the second vector lies counter-clockwise
        // from the first.
        return Vector2.SignedAngle(VectorHelper.ToVector2(lastX, lastY), VectorHelper.ToVector2(dirX, dirY));
    }

    public float V2Magnitude(Vector2 one)
    {
        return Math.Abs(one.magnitude);
    }

    /// <summary>
    /// Clamps the point to a circle of radius dis around (bgX, bgY). For example, centre (0,0),
    /// point (6,8) and dis 5 give a length of 10, so the result is (3,4). Points inside the circle
    /// come back unchanged.
    /// </summary>
    public Vector2 LimitingMove(float dis, float bgX, float bgY, float pointX, float pointY)
    {
        Vector2 posStart = VectorHelper.ToVector2(bgX, bgY);
        Vector2 newPos = VectorHelper.ToVector2(pointX, pointY);

        Vector2 newV2 = newPos - posStart;
        if (dis < newV2.magnitude)
        {
            newPos = posStart + newV2.normalized * dis;
        }

        return newPos;
    }

    public float ArmAimEnger(Vector2 dir)
    {
        // Returns the angle of dir from the +x axis in degrees, e.g. (0,1) gives 90 and (0,-1)
        // gives -90.
        return Vector2.SignedAngle(Vector2.right, dir);
    }

    public Vector2 ArmaimTrimming(Vector2 dir, float dot)
    {
        // Lifts dir into the XZ plane, turns it dot degrees about world up and flattens it back. A
        // positive angle turns clockwise seen from above, e.g. (1,0) with 90 gives (0,-1).
        Vector3 dirto = VectorHelper.ToVector3(dir.x, 0, dir.y);
        Vector3 to = Quaternion.AngleAxis(dot, Vector3.up) * dirto;
        return VectorHelper.ToVector2(to.x, to.z);
    }

    /// <summary>
    /// Picks a shot from writeBall toward obsBall. For each hole, if the hole, obsBall and
    /// writeBall lie within angle degrees of a line, it aims at the point two radii behind obsBall
    /// on the side away from the hole, where writeBall must touch to push it holewards; otherwise
    /// it aims at obsBall's centre. A candidate counts only if a rigidbody sweep from writeBall
    /// along it hits something, and the candidate whose hole is nearest obsBall wins.
    /// </summary>
    public StructDataAi AiAimOne(List<Vector3> vHolePos, GameObject writeBall, GameObject obsBall, float angle)
    {
        // mindis 0 means no candidate yet. Both kinds of candidate compete on the same
        // hole-to-obsBall distance, and if none is found the struct is returned as freshly
        // constructed.
        float mindis = 0;
        Vector2 aimDir = VectorHelper.ToVector2(0, 1);
        StructDataAi structdata = new StructDataAi();
        Rigidbody rigidbody = writeBall.GetComponent<Rigidbody>();
        SphereCollider sphere = writeBall.GetComponent<SphereCollider>();
        Vector3 obsPos = VectorHelper.ToVector3(obsBall.transform.position.x, 0, obsBall.transform.position.z);
        for (int i = 0; i < vHolePos.Count; i++)
        {
            Vector3 tempholePos = VectorHelper.ToVector3(vHolePos[i].x, 0, vHolePos[i].z);
            Vector3 holeToObs = tempholePos - obsPos;
            Vector3 aimPos;
            Vector3 obsToWrite = obsBall.transform.position - writeBall.transform.position;
            // holeToObs points from obsBall to the hole and obsToWrite from writeBall to obsBall,
            // so a small angle means writeBall sits behind obsBall on the line to the hole.
            // obsToWrite uses full 3D positions, while the other vectors have y set to 0.
            if (Math.Abs(Vector3.SignedAngle(holeToObs.normalized, obsToWrite.normalized, Vector3.up)) <= angle)
            {
                // Example: obsBall at (0,0,0), a hole at (0,0,10) and radius 0.5 give an aim point
                // of (0,0,-1). sphere.radius is the collider's own, unscaled radius.
                aimPos = obsPos + ((obsPos - tempholePos).normalized * sphere.radius * 2);
                Vector3 aim = aimPos - VectorHelper.ToVector3(writeBall.transform.position.x, 0, writeBall.transform.position.z);

                RaycastHit aimHit;
                // The sweep only reports true when something lies within 10 units along the aim.
                if (rigidbody.SweepTest(aim.normalized, out aimHit, 10))
                {
                    float mag = holeToObs.magnitude;
                    if (Math.Abs(holeToObs.magnitude) < mindis || mindis == 0)
                    {
                        mindis = mag;
                        aimDir = VectorHelper.ToVector2(aimPos.x - writeBall.transform.position.x, aimPos.z - writeBall.transform.position.z);
                        structdata.aimDir = aimDir;
                        structdata.aimPos = aimPos;
                        structdata.isGoal = true;
                    }
                }

                // An aligned hole never falls through to the direct shot, even when its sweep
                // found nothing.
                continue;
            }

            aimPos = obsPos;
            Vector3 toObs = aimPos - VectorHelper.ToVector3(writeBall.transform.position.x, 0, writeBall.transform.position.z);
            RaycastHit hit;
            // This sweep has no distance argument, so it runs without the 10-unit limit used for
            // the aligned shot.
            if (rigidbody.SweepTest(toObs.normalized, out hit))
            {
                float mag = holeToObs.magnitude;
                if (Math.Abs(holeToObs.magnitude) < mindis || mindis == 0)
                {
                    mindis = mag;
                    aimDir = VectorHelper.ToVector2(aimPos.x - writeBall.transform.position.x, aimPos.z - writeBall.transform.position.z);
                    structdata.aimDir = aimDir;
                    structdata.aimPos = aimPos;
                    structdata.isGoal = false;
                }
            }

        }

        return structdata;
    }

    public Vector3 GetNearPos(GameObject obsBall, List<Vector3> vHolePos)
    {
        // Returns the hole nearest obsBall by full 3D distance; an empty list gives (0,0,0).
        Vector3 holePos = VectorHelper.ToVector3(0, 0, 0);
        float mindis = 0;
        for (int i = 0; i < vHolePos.Count; i++)
        {
            Vector3 tempholePos = vHolePos[i];
            Vector3 objdis = tempholePos - obsBall.transform.position;
            float tempdis = objdis.magnitude;
            if (Math.Abs(objdis.magnitude) < mindis || mindis == 0)
            {
                mindis = tempdis;
                holePos = tempholePos;
            }
        }
        return holePos;
    }

    /// <summary>
    /// 添加到指定节点的坐标点
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector2 RootToLocal(float x, float y)
    {
        return GRoot.inst.RootToLocal(new Vector2(x, y), GRoot.inst);
    }

    public Vector2 WorldToGRootLocal(float x, float y, float z)
    {
        // Unity screen y grows upward and FairyGUI's grows downward, so y is flipped before
        // GlobalToLocal. For example, with Screen.height 1080, a screen y of 200 becomes 880.
        Vector3 pos = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
        pos.y = Screen.height - pos.y;
        return GRoot.inst.GlobalToLocal(pos);
    }

    /// <summary>
    /// 世界坐标点转屏幕坐标点(将 起始点 设置为屏幕左上角)
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    /// <returns></returns>
    public Vector2 WorldToScreenPos(float x, float y, float z)
    {
        Vector3 worldPos = Camera.main.WorldToScreenPoint(new Vector3(x, y, z));
        worldPos.y = Screen.height - worldPos.y;

        // Applies the same flip without the GRoot step, and drops the depth held in z.
        return VectorHelper.ToVector2(worldPos.x, worldPos.y);
    }

    public Vector2 FUIPosToScreenPos(float x, float y)
    {
        Vector2 screenPos = VectorHelper.ToVector2(x, y);
        screenPos.y = Screen.height - screenPos.y;

        return screenPos;
    }

    /// <summary>
    /// 客户端ui坐标点 转 世界坐标点(将 起始点 设置为屏幕左上角)
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public Vector3 GRootLocalToWorld(float x, float y)
    {
        Vector2 screenPos = VectorHelper.ToVector2(x, y);
        screenPos.y = Screen.height - screenPos.y;
        // Takes the input as top-left screen coordinates and flips it to Unity's origin. The
        // Vector2 converts with z 0, which ScreenToWorldPoint reads as the distance from the
        // camera.
        return Camera.main.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// 屏幕宽度
    /// </summary>
    /// <returns></returns>
    public int ScreenWidth()
    {
        return Screen.width;
    }

    /// <summary>
    /// 屏幕高度
    /// </summary>
    /// <returns></returns>
    public int ScreenHeight()
    {
        return Screen.height;
    }

    /// <summary>
    /// 设置UI3DObject的旋转
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void SetFUI3DObjectRotation(GameObject gameObject, float x, float y, float z)
    {
        gameObject.transform.localEulerAngles = VectorHelper.ToVector3(x, y, z);
    }

    /// <summary>
    /// 设置UI3DObject的位置
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void SetFUI3DObjectPosition(GameObject gameObject, float x, float y, float z)
    {
        gameObject.transform.localPosition = VectorHelper.ToVector3(x, y, z);
    }

    /// <summary>
    /// 设置FUI3DObject缩放
    /// </summary>
    /// <param name="gameObject">物体</param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void SetFUI3DObjectScale(GameObject gameObject, float x, float y, float z)
    {
        // Multiplies the current scale rather than setting it, so calling twice with 2 quadruples
        // the original.
        gameObject.transform.localScale = VectorHelper.ToVector3(gameObject.transform.localScale.x * x, gameObject.transform.localScale.y * y, gameObject.transform.localScale.z * z);
    }

    public void TweenToPosition(GameObject gameObject, float rot, float tweenSpeed)
    {
        // Tweens only local z, to the value passed as rot. tweenSpeed is the duration in seconds,
        // and false leaves snapping off.
        gameObject.transform.DOLocalMoveZ(rot, tweenSpeed, false).SetEase(Ease.InOutCubic);
    }

    /// <summary>
    /// 创建UI
    /// </summary>
    /// <param name="panelName"></param>
    /// <returns></returns>
    public GComponent CreateUIToPanel(string panelName)
    {
        // A cached panel is reactivated and its existing UI returned, in whatever state it was
        // left.
        if (panelDict.TryGetValue(panelName, out UIPanel panel))
        {
            panel.gameObject.SetActive(true);
            return panel.ui;
        }
        else
        {
            // Layer 5 is Unity's built-in UI layer. The package and component names are both
            // panelName, so a package under that name is expected to hold a component of the same
            // name.
            panel = new GameObject(panelName)
            {
                layer = 5
            }.AddComponent<UIPanel>();

            panel.packageName = panelName;
            panel.componentName = panelName;
            panel.fitScreen = FitScreen.FitSize;
            panel.CreateUI();
            panelDict.Add(panelName, panel);
            return panel.ui;
        }
    }

    /// <summary>
    /// 隐藏或释放UIPanel
    /// </summary>
    /// <param name="panelName"></param>
    /// <param name="isRelease"></param>
    public void HidePanel(string panelName, bool isRelease)
    {
        if (panelDict.TryGetValue(panelName, out UIPanel panel))
        {
            // Releasing destroys the panel and drops it from the cache, so the next
            // CreateUIToPanel builds it anew. Otherwise it is only deactivated and kept. An
            // unknown name is ignored.
            if (isRelease)
            {
                GameObject.Destroy(panel.gameObject);
                panelDict.Remove(panelName);
            }
            else
            {
                panel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// fui动态添加模型
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="gameModel"></param>
    /// <param name="node"></param>
    public void CreateModelToUIObject(GameObject gameObject, string gameModel, string node)
    {
        ABResources resourcesComponent = APP.ABResources;
        // Loads the bundle named by GetSplitAB(gameModel) before the lookup, which searches it
        // using StringToSplit(gameModel).
        resourcesComponent.LoadBundle(StringHelper.GetSplitAB(gameModel).StringToAB());
        GameObject player = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(gameModel), StringHelper.StringToSplit(gameModel));
        if (player == null)
        {
            Debug.LogError($"FightMember.CreateModel: game_model:{gameModel} 为空");
            return;
        }
        // Makes a fresh instance on each call; models already on the node are removed only by
        // RemoveModelFromUIObject.
        GameObject go = GameObject.Instantiate(player, Vector3.zero, Quaternion.identity);

        // Without a ReferenceCollector or its node the model stays at the scene root, and the zero
        // position and rotation below are world values.
        if (gameObject.TryGetComponent<ReferenceCollector>(out ReferenceCollector referenceCollector))
        {
            GameObject nodeB = referenceCollector.Get<GameObject>(node);//主节点
            if (nodeB == null)
            {
                Debug.LogWarning($"FightMember.GetMemberChild {node} 为空");
            }
            else
            {
                go.transform.SetParent(nodeB.transform);
            }
        }

        // SetParent keeps the world pose by default, so the local pose is reset afterwards to seat
        // the model at the node's origin.
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// fui删除模型
    /// </summary>
    /// <param name="gameObject"></param>
    /// <param name="node"></param>
    public void RemoveModelFromUIObject(GameObject gameObject, string node)
    {
        if (gameObject.TryGetComponent<ReferenceCollector>(out ReferenceCollector referenceCollector))
        {
            GameObject nodeB = referenceCollector.Get<GameObject>(node);//主节点
            if (nodeB == null)
            {
                Debug.LogWarning($"FightMember.GetMemberChild {node} 为空");
                return;
            }

            // GetComponentsInChildren includes nodeB itself and skips inactive objects. The name
            // test keeps nodeB and any descendant named like node, while every other descendant is
            // destroyed at the end of the frame.
            Transform[] transforms = nodeB.transform.GetComponentsInChildren<Transform>();
            foreach (Transform item in transforms)
            {
                if (item.name != node)
                {
                    GameObject.Destroy(item.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 播放UI3DObject动画
    /// </summary>
    /// <param name="gObj"></param>
    /// <param name="animName"></param>
    /// <param name="restartTime"></param>
    public void PlayUI3DObjectAnim(GameObject gObj, string animName, float restartTime = -1)
    {

        Animator animator = gObj.GetComponent<Animator>();
        if (animator)
        {
            // -1 is the default marker for playing with no start time. Any other value is a
            // normalised time on layer 0, e.g. 0.5 starts halfway.
            if (restartTime == -1)
            {
                animator.Play(animName);
            }
            else
            {
                animator.Play(animName, 0, restartTime);
            }
        }
    }
    /// <summary>
    /// 获取GList中第一个child的下标
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public int GetFirstChildInGList(GList list)
    {
        // Only the first child's size is used, so the result assumes equally sized items. A null
        // first child gives -1.
        GObject item = list.GetChildAt(0);
        if (item == null)
        {
            return -1;
        }

        float pos = item.width;
        float scroll = list.scrollPane.posX;
        if (list.layout == ListLayoutType.SingleColumn)
        {
            pos = item.height + list.lineGap;
            scroll = list.scrollPane.posY;
        }
        else if (list.layout == ListLayoutType.SingleRow)
            pos += list.columnGap;
        // Index = scroll / (item size + gap), rounded half away from zero; e.g. posX 250, width
        // 90, gap 10 gives 3. A single column uses the vertical scroll and the first item's
        // height, other layouts the horizontal scroll and its width.
        return (int)Math.Round((decimal)(scroll / pos), 0, MidpointRounding.AwayFromZero);
    }

    /// <summary>
    /// 显示FPS
    /// </summary>
    /// <returns></returns>
    public void ShowFps()
    {
        // Finds the object named GameLoader on each call and uses its DebugGUI.
        GameObject.Find("GameLoader").GetComponent<DebugGUI>().ShowFps();
    }

    /// <summary>
    /// 隐藏FPS
    /// </summary>
    /// <returns></returns>
    public void HideFps()
    {
        GameObject.Find("GameLoader").GetComponent<DebugGUI>().HideFps();
    }

    //向量转换
    public Vector3 ToVector3(float x, float y, float z)
    {
        return VectorHelper.ToVector3(x, y, z);
    }

    public Vector2 ToVector2(float x, float y)
    {
        return VectorHelper.ToVector2(x, y);
    }

    public float ToVector3Dis(float x, float y, float z)
    {
        Vector3 vPos = VectorHelper.ToVector3(x, y, z);
        // Returns the length of (x, y, z), e.g. (2, 3, 6) gives 7.
        return vPos.magnitude;
    }

    /// <summary>
    /// 动力
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="z"></param>
    public void RigidbodyAddForce(GameObject obj, float x, float y, float z)
    {
        if (obj.TryGetComponent<Rigidbody>(out Rigidbody obj_rigidbody))
        {
            // Uses the default force mode; an object without a Rigidbody is left alone.
            obj_rigidbody.AddForce(VectorHelper.ToVector3(x, y, z));
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    public void TweenDORotate(GameObject obj,float x,float y,float z,float tweenTime,int ease,string callbackName = "")
    {
        // Registers the Lua global named callbackName with EventManager, replacing any entry of
        // that name. Completion looks the function up by name again, so a later registration under
        // the same name is the one that gets called.
        APP.EventManager.AddLuaFunc(callbackName, APP.LuaState.GetFunction(callbackName, true));
        // ease is cast straight to DOTween's Ease enum, so callers pass its numeric value.
        obj.transform.DORotate(VectorHelper.ToVector3(x, y, z), tweenTime, RotateMode.Fast)
            .SetEase((Ease)ease)
            .OnComplete(() =>
            {
                if (callbackName != "")
                {
                    APP.EventManager.CallLuaFunc(callbackName);
                }
            });
    }

    /// <summary>
    /// 相机
    /// </summary>
    public void TweenCameraDOPosition(Vector3 move_pos, Vector3 move_rot, float move_time, string callbackName = "")
    {
        APP.EventManager.AddLuaFunc(callbackName, APP.LuaState.GetFunction(callbackName, true));
        Debug.Log("===TweenCameraDOPosition===" + callbackName);
        // Both tweens move the camera's parent, not the camera, over the same time, and only the
        // move tween carries the completion callback.
        Camera.main.transform.parent.transform.DOMove(move_pos, move_time).SetEase(Ease.Linear).OnComplete(() =>
        {
            Debug.Log("===TweenCameraDOPosition=callbackName==" + callbackName);
            if (callbackName != "")
            {
                APP.EventManager.CallLuaFunc(callbackName);
            }
        });
        Camera.main.transform.parent.transform.DORotate(move_rot, move_time).SetEase(Ease.Linear);
    }

    /// <summary>
    /// 取值
    /// </summary>
    public Tween TweenDOValue(float endValue, float TweenTime)
    {
        Tween tween = DOTween.To(() => TweenValue, x => TweenValue = x, endValue, TweenTime).SetEase(Ease.Linear);
        // The tween is returned paused and without auto-kill, so the caller starts it and can
        // replay it, and it stays alive until killed.
        tween.SetAutoKill(false);
        tween.Pause();
        return tween;
    }

    public float GetVelocityMagnitude(GameObject obj)
    {
        if (obj.TryGetComponent<Rigidbody>(out Rigidbody obj_rigidbody))
        {
            return obj_rigidbody.velocity.magnitude;
        }
        // -1 marks a missing Rigidbody, since a real speed is never negative.
        return -1;
    }

    /// <summary>
    /// 渲染球
    /// </summary>
    /// <param name="gObj"></param>
    /// <param name="a"></param>
    /// <param name="b"></param>
    public void RenderBowlingTexture(GGraph gObj, GObject a, GObject b = null)
    {
        // Releases the previous renderer before building a new one for gObj, which then gets
        // background a and the optional b.
        _renderImage?.Release();
        _renderImage = new RenderBowlingImage(gObj);
        _renderImage.SetBackground(a, b);
    }
}
