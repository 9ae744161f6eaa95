/*
 * Wraps one prop object loaded from an asset bundle, which can be positioned, animated, jumped
 * with DOTween or made to chase a target. Dispose does not destroy the object: it hides it, clears
 * the target, kills both tweens and marks the prop free, and ReInit shows it again at a new
 * position. Callers can check CheckIsFree to decide whether to reuse it. MoveToTarget waits
 * callback_time using a dummy tween and then sets a target that Update moves towards each frame.
 * This class does not register Update anywhere.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class FightProp : IDisposable
{
    private float speed = 1f;
    private float release_dis = 1f;
    /// <summary>
    /// Added to the target position during the chase. It persists across calls because MoveToTarget
    /// only overwrites it when at least one offset is non-zero.
    /// </summary>
    private Vector3 moveOffset = Vector3.zero;
    /// <summary>
    /// Seconds the chase should take at its initial speed. Only the private SetFlyTime changes it.
    /// </summary>
    private float flyTime = 0.3f;
    private GameObject prop;
    private Animator animator;
    private GameObject moveTarget;

    private Sequence sequence;
    private Tweener delayTweener;
    private int id;
    private bool isFree;
    private float lifeTime;

    public void Initialize(string game_model, float x = 0f, float y = 0f, float z = 0f)
    {
        APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(game_model)));
        GameObject obj = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(game_model), StringHelper.StringToSplit(game_model));
        if (obj == null)
        {
            Debug.LogError("FightProp.Initialize: game_model:" + game_model + " 为空");
            return;
        }
        prop = GameObject.Instantiate(obj, VectorHelper.ToVector3(x, y, z), Quaternion.identity);
        isFree = false;

    }

    public void ReInit(float x = 0f, float y = 0f, float z = 0f)
    {
        SetPosition(x, y, z);
        SetActive(true);
        isFree = false;
    }

    public bool CheckIsFree()
    {
        return isFree;
    }

    public void SetId(int _id)
    {
        id = _id;
        prop.name = prop.name.Replace("(Clone)", string.Format("({0})", id));
    }

    public int GetId()
    {
        return id;
    }

    public void SetPosition(float x = 0, float y = 0, float z = 0)
    {
        prop.transform.position = VectorHelper.ToVector3(x, y, z);
    }

    public Vector3 GetPosition()
    {
        return prop.transform.position;
    }

    public void SetEulerAngles(float x = 0, float y = 0, float z = 0)
    {
        prop.transform.eulerAngles = VectorHelper.ToVector3(x, y, z);
    }
    public void SetScale(float x = 0, float y = 0, float z = 0)
    {
        prop.transform.localScale = VectorHelper.ToVector3(x, y, z);
    }

    public GameObject GetGameObject()
    {
        return prop;
    }

    public void PlayAnimation(string animationName)
    {
        if (animator == null)
        {
            animator = prop.GetComponent<Animator>();
        }
        animator.Play(animationName);
    }

    public void Dispose()
    {
        isFree = true;
        SetActive(false);
        moveTarget = null;
        lifeTime = 0f;
        sequence.Kill();
        delayTweener.Kill();
    }

    /// <summary>
    /// The end point is relative: the offset is added to the current position, making one jump of
    /// height jumpPower. For example, (0,0,2) lands two units further along world z.
    /// </summary>
    public void DoJump(float endx, float endy, float endz, float duration, float jumpPower = 1)
    {
        if (prop)
        {
            Vector3 end = prop.transform.position + new Vector3(endx, endy, endz);
            sequence = DOTween.Sequence();
            sequence.Append(prop.transform.DOJump(end, jumpPower, 1, duration).SetEase(Ease.Linear));
        }
    }
    private void SetFlyTime(float time)
    {
        flyTime = time;
    }

    public void MoveToTarget(GameObject target, float offset_x = 0f, float offset_y = 0f, float offset_z = 0f, float callback_time = 0f)
    {
        if (prop == null)
        {
            return;
        }
        float timer = 0f;
        // A dummy float tweened from 0 to 1 over callback_time acts as a delay, and only its
        // completion callback matters.
        delayTweener = DOTween.To(()=>timer, (x) => {
            timer = x;
        },1f, callback_time).OnComplete(()=> {
            // Stops any running jump so it does not fight the chase.
            sequence.Kill();
            if (offset_x !=0f || offset_y != 0f || offset_z != 0f)
            {
                moveOffset = new Vector3(offset_x, offset_y, offset_z);
            }
            moveTarget = target;
            lifeTime = 0f;
            if (prop && target)
            {
                float num = Vector3.Distance(prop.transform.position, target.transform.position);
                // speed is a step per frame: the distance divided by the expected number of frames
                // in flyTime, using the frame time at completion. Example: distance 6, flyTime 0.3
                // and deltaTime 0.02 give 15 frames, so the step is 0.4 units.
                speed = num / (flyTime / Time.deltaTime);


            }
        });
        

        
       
    }

    /// <summary>
    /// After one second of chasing, the step becomes a fixed 1 unit per frame. MoveTowards never
    /// overshoots, and the prop keeps following the moving target until Dispose clears it.
    /// </summary>
    public void Update()
    {
        if (moveTarget && prop)
        {
            lifeTime += Time.deltaTime;
            if (lifeTime > 1)
            {
                speed = 1;
            }
            prop.transform.position = Vector3.MoveTowards(prop.transform.position, moveTarget.transform.position + moveOffset, speed);
        }
    }
    
    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }

    public bool IsAvtive()
    {
        return prop.activeSelf;
    }

    public void SetActive(bool active = true)
    {
        if (prop)
        {
            prop.SetActive(active);
        }
    }

}
