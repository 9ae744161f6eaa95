/*
 * Wraps one spawned scene object that script code drives by a numeric id. Initialize loads and
 * instantiates a prefab from an asset bundle, caches its components, wires TriggerEvent callbacks
 * on the "Collider" child and any weapon children, and adds Update to GameLoop.onUpdate. Dispose
 * removes that registration and destroys the objects, so every successful Initialize needs a
 * matching Dispose. Most other methods forward to WriteBall or BowlingCtrl, or animate the
 * transform with DOTween. Collisions go back out through APP.EventManager.CallLuaFunc as this id
 * plus the other TriggerEvent's id, throttled by per-kind timestamps.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using FairyGUI;

public class FightMember : IDisposable
{
	/// <summary>
	/// Copied into CanGotoPosition when a sequence built by InitSequence finishes, so it decides
	/// whether GotoPosition works again afterwards.
	/// </summary>
	private bool AiCanMove = true;

	private Sequence HitBackSequence;

	/// <summary>
	/// While true, Update calls cc.SimpleMove(hitBackDir * hitBackSpeed) every frame. Dispose and
	/// SetActive(false) clear it.
	/// </summary>
	private bool hitBackFlag;

	private Vector3 hitBackDir;

	private float hitBackSpeed;

	private float release_dis = 2f;

	/// <summary>
	/// moveToTarget moves speed / 100 units per Update call, so 20 gives 0.2 units a frame whatever
	/// the frame rate.
	/// </summary>
	private float speed = 20f;

	private List<TriggerEvent> weaponTriggerEventList = new List<TriggerEvent>();

	/// <summary>
	/// Keyed by model path; CreateModel fills it and SetModelActive with release empties it.
	/// </summary>
	private Dictionary<string, GameObject> modelDict = new Dictionary<string, GameObject>();

	/// <summary>
	/// Keyed by node name; CreateNode fills it and AddChild looks here before searching the
	/// member's children.
	/// </summary>
	private Dictionary<string, GameObject> nodeDict = new Dictionary<string, GameObject>();

	/// <summary>
	/// Keyed by the child GameObject's name, so two children with the same name share one entry.
	/// </summary>
	private Dictionary<string, GameObject> childDict = new Dictionary<string, GameObject>();

	/// <summary>
	/// Last known position, returned by the getters once member has been destroyed.
	/// </summary>
	private Vector3 lastestPos = Vector3.zero;

	private Ray ray = default(Ray);

	private RaycastHit hit = default(RaycastHit);

	private int attackRang;

	private GameObject member;

	private GameObject lightObj;

	private WriteBall writeBall;

	private int id;

	private CharacterCtrl ct;

	private int moveSpeed;

	private Animator animator;

	private TriggerEvent triggerEvent;

	private Action<int> reachedCallBack;

	private Tweener gotoTweener;

	private Renderer renderer;

	private AudioSource audioSource;

	private float playTime;

	private AboutVFXGhostTrail ghostTrail;

	private BoxCollider boxCollider;

	private BoxCollider weaponBoxCollider;

	private Rigidbody rigidbody;

	private GameObject colliderObj;

	private bool isNpc;

	private CharacterController cc;

	private Vector3 lookPos;

	private Vector3 lookDir;

	private GameObject weapon;

	private AnimationCallBack aniCallBack;

	private bool IsLockTriggerFlag;

	/// <summary>
	/// Starts locked, so weapon hits are ignored until SetLockWeaponTrigger(1).
	/// </summary>
	private bool IsLockWeaponTriggerFlag = true;

	private float weaponTriggerLastTime;

	/// <summary>
	/// One timestamp for all member-to-member reports, so hitting a second member inside the
	/// interval is also suppressed.
	/// </summary>
	private float lastMemberTriggerTime;

	private float lastObstacleTriggerTime;

	private float weaponTriggerInterval = 0.5f;

	private float memberTriggerInterval = 1f;

	private float obstacleTriggerInterval = 0.1f;

	private GameObject moveTowardTarget;

	/// <summary>
	/// GotoPosition does nothing while false. InitSequence clears it and onFinishSequence restores
	/// it from AiCanMove.
	/// </summary>
	private bool CanGotoPosition = true;

	private LineRenderer lineRenderer;

	private GameObject shadowProjectorObjects;

	private VisbleEvent visbleEvent;

	private Vector3 aimPosition;

	private BowlingCtrl bc;

	/// <summary>
	/// A root-level object, not a child of member. Update copies only member's position onto it, so
	/// particles under it follow the member but not its rotation or scale.
	/// </summary>
	private GameObject effects;

	private GameObject aimLine;

	public void Initialize(int _id, string game_model, float x, float y, float z, float face_x, float face_y, float face_z)
	{
		id = _id;
		// The bundle is loaded before the lookup because GetObjectInABPaths reads from loaded
		// bundles.
		APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(game_model)));
		GameObject gameObject = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(game_model), StringHelper.StringToSplit(game_model));
		if (gameObject == null)
		{
			// On a missing prefab it only logs. member stays null and Update is never registered.
			Debug.LogError((object)("FightMember.Initialize: game_model:" + game_model + " 为空"));
		}
		else
		{
			lastestPos = VectorHelper.ToVector3(x, y, z);
			member = UnityEngine.Object.Instantiate(gameObject, lastestPos, Quaternion.identity);
			// The clone suffix is replaced by the id, for example "Hero(Clone)" with id 7 becomes
			// "Hero(7)". This keeps scene names unique per member and gives the effects root a
			// matching name.
			member.name = member.name.Replace("(Clone)", $"({id})");
			Quaternion quaternion = Quaternion.Euler(VectorHelper.ToVector3(face_x, face_y, face_z));
			member.transform.rotation = quaternion;
			effects = new GameObject();
			effects.name = member.name + "_effect_list";
			writeBall = member.GetComponent<WriteBall>();
			writeBall._luaId = id;
			// Parts of a character; a member without them (the cue ball) leaves them null.
			animator = member.GetComponentInChildren<Animator>();
			audioSource = member.GetComponent<AudioSource>();
			cc = member.GetComponent<CharacterController>();
			ct = member.GetComponent<CharacterCtrl>();
			bc = member.GetComponent<BowlingCtrl>();
			GameObject body = GetMemberChild("Body");
			if ((bool)body)
			{
				renderer = body.GetComponent<Renderer>();
			}
			colliderObj = GetMemberChild("Collider");
			if ((bool)colliderObj)
			{
				// An existing TriggerEvent on the prefab is reused, otherwise one is added.
				// Setting its id lets other members name this one in their own callbacks.
				if (!colliderObj.TryGetComponent<TriggerEvent>(out triggerEvent))
				{
					triggerEvent = colliderObj.AddComponent<TriggerEvent>();
				}
				triggerEvent.id = id;
				triggerEvent.onEnterAction = OnTriggerEnter;
				triggerEvent.onStayAction = OnTriggerStay;
			}
			InitWeapon();
			// Update runs from the game loop rather than as a MonoBehaviour. Dispose removes it
			// with Delegate.Remove, which matches delegates by target and method.
			GameLoop.onUpdate = (Action)Delegate.Combine(GameLoop.onUpdate, new Action(Update));
		}
	}

	public void InitGuideLine()
	{
		writeBall.InitGuide();
	}

	public void SetWriteBallProperty(float forwardCoef, float forwardDamping, float leftCoef, float leftDamping)
	{
		writeBall.SetWriteBallProperty(forwardCoef, forwardDamping, leftCoef, leftDamping);
	}

	public void SetBallProperty(float moveDamping, float ballDamping, float wallDamping, float nStop)
	{
		if (member.tag == "Ball")
		{
			writeBall.nMoveDamping = moveDamping;
			writeBall.nColliderDamping = ballDamping;
			writeBall.nWallDamping = wallDamping;
			writeBall.nStop = nStop;
		}
	}

	/// <summary>
	/// An inactive ball, for example one hidden during free-ball placement, also counts as stopped.
	/// </summary>
	public bool IsStop()
	{
		bool result = false;
		if (!writeBall.gameObject.activeInHierarchy)
		{
			return true;
		}
		if (writeBall.isBallStop)
		{
			return true;
		}
		return result;
	}

	/// <summary>
	/// Each particle is instantiated once under the effects root and found again by name on later
	/// calls, so repeat calls restart the same system instead of stacking copies.
	/// </summary>
	public void PlayParticle(string name)
	{
		Transform transform = effects.transform.Find(name);
		if (transform == null)
		{
			string relativePath = "Particle/" + name;
			APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(relativePath)));
			GameObject gameObject = UnityEngine.Object.Instantiate(GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(relativePath), StringHelper.StringToSplit(relativePath)));
			gameObject.name = name;
			transform = gameObject.transform;
			transform.parent = effects.transform;
			transform.localPosition = Vector3.zero;
		}
		transform.gameObject.GetComponent<ParticleSystem>().Play();
	}

	public void FireBall()
	{
		writeBall.FireBall();
	}

	/// <summary>
	/// The effects root is hidden while the placement ring shows and shown again by CloseFreeBall.
	/// </summary>
	public void OpenFreeBall()
	{
		writeBall.RingShow();
		effects.SetActive(false);
	}

	public void CloseFreeBall()
	{
		writeBall.RingHide();
		effects.SetActive(true);
	}

	/// <summary>
	/// Starts free-ball placement. The real ball is hidden and the virtual ball takes its place,
	/// then VirtualBallMove drags it and OverFreeBall ends it.
	/// </summary>
	public void StartFreeBall()
	{
		HideAimLine();
		member.SetActive(false);
		writeBall.virtualBall.transform.position = member.transform.position;
		writeBall.virtualBall.SetActive(true);
		writeBall.virBall.isFreeBall = true;
	}

	/// <summary>
	/// Ends placement. If the virtual ball reports a collision, or lies within 0.13 of any position
	/// in vPos, the real ball stays put and the ring snaps back to it. For example, virtual ball at
	/// (1, 0.06, 1) and vPos entry (1.1, 0.06, 1) gives a distance of 0.1, so the placement is
	/// rejected. Otherwise only x and z are copied, so the ball keeps its height.
	/// </summary>
	public void OverFreeBall(List<Vector3> vPos)
	{
		if (writeBall.virBall.isCollider)
		{
			member.SetActive(true);
			writeBall.virtualBall.SetActive(false);
			writeBall.freeBallRing.transform.position = writeBall.transform.position;
		}
		else
		{
			bool flag = true;
			for (int i = 0; i < vPos.Count; i++)
			{
				// The distance is three-dimensional, so height differences also count toward the
				// 0.13 limit.
				if ((vPos[i] - writeBall.virtualBall.transform.position).magnitude < 0.13f)
				{
					flag = false;
				}
			}
			if (flag)
			{
				member.transform.position = VectorHelper.ToVector3(writeBall.virtualBall.transform.position.x, member.transform.position.y, writeBall.virtualBall.transform.position.z);
			}
			else
			{
				writeBall.freeBallRing.transform.position = writeBall.transform.position;
			}
			member.SetActive(true);
			writeBall.virtualBall.SetActive(false);
		}
		// Both flags are reset on every path so the next StartFreeBall begins clean.
		writeBall.virBall.isCollider = false;
		writeBall.virBall.isFreeBall = false;
	}

	public void VirtualBallMove(Vector3 pos)
	{
		// Height is pinned at 0.06 for both the virtual ball and the ring, whatever y the caller
		// passes.
		Vector3 vector = VectorHelper.ToVector3(pos.x, 0.06f, pos.z);
		writeBall.virtualBall.transform.position = vector;
		writeBall.freeBallRing.transform.position = vector;
	}

	public void AddEffect(GameObject obj, float x, float y, float z)
	{
		obj.transform.SetParent(effects.transform);
		obj.transform.localPosition = VectorHelper.ToVector3(x, y, z);
	}

	public void AddEffectBall(string TarilPath)
	{
		string relativePath = "Particle/" + TarilPath;
		APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(relativePath)));
		GameObject objectInABPaths = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(relativePath), StringHelper.StringToSplit(relativePath));
		if ((bool)objectInABPaths)
		{
			// The prefab is instantiated directly under the effects root, so it follows the member
			// through Update.
			UnityEngine.Object.Instantiate(objectInABPaths, effects.transform).transform.parent = effects.transform;
		}
		else
		{
			Debug.LogError((object)"taril prefabs is null");
		}
	}

	public GameObject GetEffectObj()
	{
		return effects;
	}

	public void SetMaxLeftRight(float maxX)
	{
		if (bc != null)
		{
			bc.SetMaxLeftRight(maxX);
		}
	}

	/// <summary>
	/// type is cast straight to BowlingStateType. Releasing the touch while switching to state 2
	/// also disposes the BowlingCtrl.
	/// </summary>
	public void SetBowlingTouch(bool isTouch, int type)
	{
		if (bc != null)
		{
			bc.SetTouchDown(isTouch);
			bc.ChangeState((BowlingStateType)type);
			if (!isTouch && type == 2)
			{
				bc.Dispose();
			}
		}
	}

	/// <summary>
	/// Returns 0 when the member has no BowlingCtrl.
	/// </summary>
	public int GetBowlingTouchState()
	{
		if (bc != null)
		{
			return bc.GetBowlingTouchState();
		}
		return 0;
	}

	public void SetShadowListObject(GameObject obj)
	{
		shadowProjectorObjects = obj;
	}

	public void SetFace(float face_x, float face_y, float face_z)
	{
		Quaternion quaternion = Quaternion.Euler(VectorHelper.ToVector3(face_x, face_y, face_z));
		member.transform.rotation = quaternion;
	}

	public void PlayAudio(string audioName, bool isLoop)
	{
		if (audioSource != null)
		{
			// Clips come from Resources under "Audio/", not from the asset bundles used for
			// models.
			audioSource.clip = (Resources.Load("Audio/" + audioName) as AudioClip);
			audioSource.loop = isLoop;
			// Restarts the timer Update uses to clear non-looping clips.
			playTime = 0f;
			audioSource.Play();
		}
	}

	private void Update()
	{
		if ((bool)effects)
		{
			effects.transform.position = member.transform.position;
		}
		if ((bool)aimLine)
		{
			aimLine.transform.position = VectorHelper.ToVector3(member.transform.position.x, 0.2f, 20f);
		}
		// A non-looping clip is cleared once playTime reaches its length. TouchBegin only starts
		// the walk loop when clip is null, so a one-shot clip is not cut off by walking.
		if (audioSource != null && audioSource.clip != null && audioSource.isPlaying && !audioSource.loop)
		{
			// The timer advances by Time.fixedDeltaTime once per Update call.
			playTime += Time.fixedDeltaTime;
			if (playTime >= audioSource.clip.length)
			{
				playTime = 0f;
				audioSource.clip = null;
				audioSource.Stop();
			}
		}
		if ((bool)moveTowardTarget && (bool)member)
		{
			moveToTarget();
		}
		if (hitBackFlag)
		{
			// SimpleMove takes a per-second velocity and applies gravity, so the push is
			// hitBackSpeed units per second along the flattened direction.
			cc.SimpleMove(hitBackDir * hitBackSpeed);
		}
	}

	public void SetDie()
	{
	}

	/// <summary>
	/// Throws the member away from the explosion point on the ground plane and tumbles it. It rises
	/// to a random height over the first half of flyTime and drops back to its starting y over the
	/// second half.
	/// </summary>
	public void SetDieFly(float explodePosX, float explodePosY, float explodePosZ, float minHeight, float maxHeight, float configDis, float flyTime, float flyCount)
	{
		if (!member)
		{
			return;
		}
		Vector3 vector = VectorHelper.ToVector3(explodePosX, explodePosY, explodePosZ);
		Vector3 position = member.transform.position;
		// Horizontal unit vector from the member toward the explosion. It is zero if they share x
		// and z, and then there is no sideways travel.
		Vector3 normalized = (VectorHelper.ToVector3(vector.x, 0f, vector.z) - VectorHelper.ToVector3(position.x, 0f, position.z)).normalized;
		// num = configDis minus the current horizontal distance. Moving by -num along the
		// explosion direction always ends configDis from the explosion. For example, at distance 2
		// with configDis 5, num is 3 and the member moves 3 units away. At distance 7, num is -2
		// and it moves 2 units closer.
		float num = 0f - Vector3.Distance(VectorHelper.ToVector3(vector.x, 0f, vector.z), VectorHelper.ToVector3(position.x, 0f, position.z)) + configDis;
		Vector3 vector2 = member.transform.position + normalized * (0f - num);
		Vector3 vector3 = VectorHelper.ToVector3(vector2.x, position.y, vector2.z);
		// Each axis spins between one turn and flyCount turns, added in world axes over the whole
		// flight.
		float z = UnityEngine.Random.Range(360f, 360f * flyCount);
		float x = UnityEngine.Random.Range(360f, 360f * flyCount);
		float y = UnityEngine.Random.Range(360f, 360f * flyCount);
		float num2 = UnityEngine.Random.Range(vector3.y + minHeight, vector3.y + maxHeight);
		Sequence sequence = DOTween.Sequence();
		sequence.Append(member.transform.DOMoveX(vector3.x, flyTime).SetEase(Ease.OutQuad));
		sequence.Insert(0f, member.transform.DOMoveZ(vector3.z, flyTime).SetEase(Ease.OutQuad));
		sequence.Insert(0f, member.transform.DOMoveY(num2, flyTime / 2f).SetEase(Ease.OutCirc));
		sequence.Insert(0f, member.transform.DOLocalRotate(VectorHelper.ToVector3(z, x, y), flyTime, RotateMode.WorldAxisAdd).SetEase(Ease.Linear));
		sequence.Insert(flyTime / 2f, member.transform.DOMoveY(vector3.y, flyTime / 2f).SetEase(Ease.InQuad));
	}

	/// <summary>
	/// Unregistering Update and clearing the hit-back flag come before the destroys, so no later
	/// frame touches the destroyed member. Afterwards the getters fall back to lastestPos or zero.
	/// </summary>
	public void Dispose()
	{
		triggerEvent = null;
		GameLoop.onUpdate = (Action)Delegate.Remove(GameLoop.onUpdate, new Action(Update));
		SetHitBackFlag(flag: false);
		UnityEngine.Object.Destroy(effects);
		UnityEngine.Object.Destroy(member);
		effects = null;
		member = null;
		if (ct != null)
		{
			ct.Dispose();
		}
	}

	public void SetSpeed(int speed)
	{
		moveSpeed = speed;
	}

	public void SetPosition(float x, float y, float z)
	{
		member.transform.position = VectorHelper.ToVector3(x, y, z);
	}

	public void SetEulerAngles(float x, float y, float z)
	{
		member.transform.eulerAngles = VectorHelper.ToVector3(x, y, z);
	}

	public void SetScale(float x, float y, float z)
	{
		if ((bool)member)
		{
			member.transform.localScale = VectorHelper.ToVector3(x, y, z);
		}
	}

	public Vector3 GetScale()
	{
		if ((bool)member)
		{
			return member.transform.localScale;
		}
		return Vector3.zero;
	}

	public void Stop()
	{
		if (gotoTweener != null)
		{
			gotoTweener.Kill();
		}
	}

	/// <summary>
	/// Moves member in a straight line at moveSpeed units per second and calls cb on arrival. The
	/// project has no path finding, so autoFindPath leaves the path straight.
	/// </summary>
	public void GotoPosition(float x, float y, float z, Action<int> cb = null, bool autoFindPath = true)
	{
		// Duration is distance / moveSpeed, so 10 units at moveSpeed 5 takes 2 seconds. Stop kills
		// any earlier move first, and that killed tween does not complete, so only the newest
		// callback fires.
		if (CanGotoPosition && (bool)member)
		{
			Stop();
			reachedCallBack = cb;
			Vector3 vector = VectorHelper.ToVector3(x, y, z);
			gotoTweener = member.transform.DOMove(vector, Vector3.Distance(member.transform.position, vector) / (float)moveSpeed).SetEase(Ease.Linear).OnComplete(ReachedCallBack);
		}
	}

	public void ReachedCallBack()
	{
		if (reachedCallBack != null)
		{
			// The callback receives this member's id so one handler can serve many members.
			reachedCallBack(id);
		}
	}

	public void TouchBegin(float x, float y)
	{
		if (ct != null)
		{
			ct.moveSpeed = moveSpeed;
			ct.isDown = true;
			// Screen-style input (x, y) becomes the world direction (x, 0, -y).
			ct.disNormal = VectorHelper.ToVector3(x, 0f, 0f - y);
		}
		if (audioSource != null && audioSource.clip == null)
		{
			audioSource.clip = (Resources.Load("Audio/hero_walk") as AudioClip);
			audioSource.loop = true;
			audioSource.Play();
		}
	}

	public void TouchEnd()
	{
		if (ct != null)
		{
			ct.TouchEnded();
		}
		if ((bool)audioSource)
		{
			audioSource.clip = null;
			audioSource.loop = false;
			audioSource.Stop();
		}
	}

	public void HitBall(float power, Vector2 dir, float forward, float left, float angleCoef)
	{
		// The 2D direction maps onto the ground plane as (x, 0, y). Unlike TouchBegin, y is not
		// negated here.
		Vector3 dir2 = VectorHelper.ToVector3(dir.x, 0f, dir.y);
		writeBall.HitBall(power, dir2, forward, left, angleCoef);
	}

	public void ShowAimLine(Vector2 dir, float count)
	{
		Vector3 dir2 = VectorHelper.ToVector3(dir.x, 0f, dir.y);
		writeBall.ShowAimLine(dir2, count);
	}

	public void HideAimLine()
	{
		writeBall.HideAimLine();
	}

	public void ShowGuideLine(Vector2 dir, float count)
	{
		Vector3 dir2 = VectorHelper.ToVector3(dir.x, 0f, dir.y);
		writeBall.ShowAimLineToGuide(dir2, count);
	}

	public void HideGuideLine()
	{
		writeBall.HideGuideLine();
	}

	public Vector3 GetPosition()
	{
		if ((bool)member)
		{
			// Reading the position refreshes lastestPos, so the value survives Dispose.
			lastestPos = member.transform.position;
			return member.transform.position;
		}
		return lastestPos;
	}

	public Vector3 GetBodyPosition()
	{
		if ((bool)member)
		{
			Vector3 position = member.transform.position;
			// Adds the collider's local center to the pivot without applying rotation or scale.
			// For example, center (0, 1, 0) gives a point one unit above the pivot.
			position.x += GetMemberChild("Collider").GetComponent<BoxCollider>().center.x;
			position.y += GetMemberChild("Collider").GetComponent<BoxCollider>().center.y;
			position.z += GetMemberChild("Collider").GetComponent<BoxCollider>().center.z;
			lastestPos = position;
			return position;
		}
		return lastestPos;
	}

	public Vector2 GetScreenPosition()
	{
		if ((bool)member)
		{
			Vector3 vector = Singleton<FightManager>.GetInstance().GetCamera().WorldToScreenPoint(member.transform.position);
			Vector2 vector2 = VectorHelper.ToVector2(vector.x, vector.y);
			// WorldToScreenPoint measures y from the bottom. FairyGUI measures from the top, so y
			// is flipped. With Screen.height 1080, screen y 100 becomes 980 before GlobalToLocal.
			vector2.y = Screen.height - vector.y;
			return GRoot.inst.GlobalToLocal(vector2);
		}
		return Vector2.zero;
	}

	/// <summary>
	/// Returns the "Center" child's world position and, unlike GetPosition, does not update
	/// lastestPos.
	/// </summary>
	public Vector3 GetCenterPosition()
	{
		if ((bool)member)
		{
			Vector3 position = member.transform.position;
			GameObject memberChild = GetMemberChild("Center");
			position.x = memberChild.transform.position.x;
			position.y = memberChild.transform.position.y;
			position.z = memberChild.transform.position.z;
			return position;
		}
		return lastestPos;
	}

	/// <summary>
	/// Pivot raised by the collider's full height. It returns zero rather than lastestPos once
	/// member is gone.
	/// </summary>
	public Vector3 GetHeightPosition()
	{
		if ((bool)member)
		{
			Vector3 position = member.transform.position;
			BoxCollider component = GetMemberChild("Collider").GetComponent<BoxCollider>();
			position.y += component.size.y;
			lastestPos = position;
			return position;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// NPCs turn the root while other members turn the "Character" child. This matches the object
	/// LookAtTarget rotates.
	/// </summary>
	public Vector3 GetRotation()
	{
		if ((bool)member)
		{
			if (isNpc)
			{
				return member.transform.eulerAngles;
			}
			return GetMemberChild("Character").transform.eulerAngles;
		}
		return Vector3.zero;
	}

	public Vector3 GetForward()
	{
		if ((bool)member)
		{
			if (isNpc)
			{
				return member.transform.forward;
			}
			return GetMemberChild("Character").transform.forward;
		}
		return Vector3.zero;
	}

	public Vector3 GetRight()
	{
		if ((bool)member)
		{
			return member.transform.right;
		}
		return Vector3.zero;
	}

	public Vector3 GetPosToMemberEuler(Vector3 pos)
	{
		GameObject gameObject = GameObjectHelper.Get(member, "Bullet") as GameObject;
		if ((bool)gameObject)
		{
			return Quaternion.LookRotation((pos - gameObject.transform.position).normalized).eulerAngles;
		}
		return Vector3.zero;
	}

	public void PlayAnimation(string clipName, float speedpercent = 100f)
	{
		if (animator == null)
		{
			return;
		}
		animator.Play(clipName, 0, 0f);
		float num = speedpercent / 100f;
		animator.speed = num;
	}

	public void FireBullet(string nodeName, int bulletId, string effect, float speed)
	{
	}

	public void SetAI(Vector3 target, float Speed = 2f)
	{
	}

	public int GetMemberId()
	{
		return id;
	}

	public GameObject GetGameObject()
	{
		return member;
	}

	/// <summary>
	/// Yaw in degrees that turns toward the target, projected onto the member's height and measured
	/// from world +Z. The sign term reduces to the sign of direction.x. Target to the right (1,0,0)
	/// gives 90, to the left (-1,0,0) gives -90, which becomes 270. Straight ahead gives 0, which
	/// becomes 360 and is the same heading.
	/// </summary>
	public Vector3 LookAtTarget(GameObject target, bool isNpc)
	{
		Vector3 position = target.transform.position;
		Vector3 position2 = GetPosition();
		Vector3 vector = new Vector3(position.x, position2.y, position.z);
		Vector3 down = new Vector3(0f, -1f, 0f);
		Vector3 direction = vector - member.transform.position;
		float num = Vector3.Angle(direction.normalized, Vector3.forward);
		float num2 = Mathf.Sign(Vector3.Dot(down, Vector3.Cross(direction.normalized, Vector3.forward)));
		float num3 = num * num2;
		float y = ((!(num3 <= 0f)) ? num3 : (360f + num3));
		if (isNpc)
		{
			member.transform.DORotate(new Vector3(0f, y, 0f), 0.1f).SetEase(Ease.Linear);
		}
		else
		{
			GetMemberChild("Character").transform.DORotate(new Vector3(0f, y, 0f), 0.1f).SetEase(Ease.Linear);
		}
		// Returns the target's current position, not the rotation.
		return target.transform.position;
	}

	/// <summary>
	/// Returns null when member is gone or the lookup does not yield a GameObject. Callers that
	/// chain .transform on the result rely on the child existing.
	/// </summary>
	public GameObject GetMemberChild(string childName)
	{
		if (member == null)
		{
			Debug.LogError((object)"FightMember.GetMemberChild member 为空");
			return null;
		}
		UnityEngine.Object obj = GameObjectHelper.Get(member, childName);
		if (!(obj is GameObject))
		{
			return null;
		}
		return obj as GameObject;
	}

	/// <summary>
	/// Routes by the other collider's tag. Obstacles first kill any running push, then report after
	/// 0.1 s. Players and monsters report at most once a second. Walls and penetrable shapes only
	/// stop the push. Other tags, and colliders without a TriggerEvent, are ignored.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (IsLockTriggerFlag)
		{
			return;
		}
		string tag = other.tag;
		if (!(tag == "Obstacle"))
		{
			if ((tag == "Player" || tag == "Monster") && other.gameObject.TryGetComponent<TriggerEvent>(out var component))
			{
				if (Time.time - lastMemberTriggerTime < memberTriggerInterval)
				{
					return;
				}
				int arg = component.id;
				APP.EventManager.CallLuaFunc("callback_member_member_collision", id, arg);
				lastMemberTriggerTime = Time.time;
			}
			else if (tag == "Nonpenetrating" || tag == "Wall" || tag == "Penetrating")
			{
				if (HitBackSequence != null && HitBackSequence.IsPlaying())
				{
					HitBackSequence.Kill();
				}
			}
		}
		else
		{
			if (HitBackSequence != null && HitBackSequence.IsPlaying())
			{
				HitBackSequence.Kill();
			}
			if (!other.gameObject.TryGetComponent<TriggerEvent>(out var component2) || !(Time.time - lastObstacleTriggerTime >= obstacleTriggerInterval))
			{
				return;
			}
			int arg2 = component2.id;
			APP.EventManager.CallLuaFunc("callback_member_obstacle_collision", id, arg2);
			lastObstacleTriggerTime = Time.time;
		}
	}

	/// <summary>
	/// Same routing as OnTriggerEnter, except that staying inside an obstacle reports it without
	/// killing a running push.
	/// </summary>
	public void OnTriggerStay(Collider other)
	{
		if (IsLockTriggerFlag)
		{
			return;
		}
		string tag = other.tag;
		if (!(tag == "Obstacle"))
		{
			if ((tag == "Player" || tag == "Monster") && other.gameObject.TryGetComponent<TriggerEvent>(out var component))
			{
				if (Time.time - lastMemberTriggerTime < memberTriggerInterval)
				{
					return;
				}
				int arg = component.id;
				APP.EventManager.CallLuaFunc("callback_member_member_collision", id, arg);
				lastMemberTriggerTime = Time.time;
			}
			else if (tag == "Nonpenetrating" || tag == "Wall" || tag == "Penetrating")
			{
				if (HitBackSequence != null && HitBackSequence.IsPlaying())
				{
					HitBackSequence.Kill();
				}
			}
		}
		else
		{
			if (!other.gameObject.TryGetComponent<TriggerEvent>(out var component2) || !(Time.time - lastObstacleTriggerTime >= obstacleTriggerInterval))
			{
				return;
			}
			int arg2 = component2.id;
			APP.EventManager.CallLuaFunc("callback_member_obstacle_collision", id, arg2);
			lastObstacleTriggerTime = Time.time;
		}
	}

	public void SetAttackRange(int range)
	{
		attackRang = range;
	}

	public int GetAttackRange()
	{
		return attackRang;
	}

	/// <summary>
	/// Each Yoyo loop is one direction, so loop is doubled to get full flashes: loop 1 becomes 2,
	/// rising to 1 and back to 0. A negative loop count is passed through unchanged.
	/// </summary>
	public void DoFlash(float duration = 0.2f, int loop = 1)
	{
		if ((bool)renderer)
		{
			if (loop >= 0)
			{
				loop *= 2;
			}
			// Any running flash is killed before resetting to 0, so overlapping calls do not
			// fight. renderer.material gives this renderer its own material instance.
			renderer.material.DOKill();
			renderer.material.SetFloat("_Fresnel", 0f);
			renderer.material.DOFloat(1f, "_Fresnel", duration).SetLoops(loop, LoopType.Yoyo);
		}
	}

	/// <summary>
	/// Uses the named child, or the root when there is none. position and scale are absolute
	/// targets. rotation is an offset added to the current Euler angles. Any other type does
	/// nothing.
	/// </summary>
	public void Tween(string name, string type, float x, float y, float z, float duration)
	{
		GameObject gameObject = GetMemberChild(name);
		if (!gameObject)
		{
			gameObject = member;
		}
		switch (type)
		{
		case "position":
			gameObject.transform.DOMove(VectorHelper.ToVector3(x, y, z), duration);
			break;
		case "rotation":
			x = gameObject.transform.eulerAngles.x + x;
			y = gameObject.transform.eulerAngles.y + y;
			z = gameObject.transform.eulerAngles.z + z;
			gameObject.transform.DORotate(VectorHelper.ToVector3(x, y, z), duration);
			break;
		case "scale":
			gameObject.transform.DOScale(VectorHelper.ToVector3(x, y, z), duration);
			break;
		}
	}

	public void SetGhostTrail(bool open)
	{
		if (!(renderer == null))
		{
			if (ghostTrail == null)
			{
				// The trail component is looked up once on the body's object and cached.
				ghostTrail = renderer.transform.GetComponent<AboutVFXGhostTrail>();
			}
			if ((bool)ghostTrail)
			{
				ghostTrail.openGhostTrail = open;
			}
		}
	}

	/// <summary>
	/// "root" parents straight under member and is not recorded. Any other key parents under a
	/// CreateNode node of that name, else under a member child of that name, else under nothing at
	/// the scene root. These children are recorded in childDict by name, and a new child with a
	/// taken name replaces the old entry without detaching the old object.
	/// </summary>
	public void AddChild(GameObject child, string key, bool toZeroPos)
	{
		if (child == null)
		{
			return;
		}
		if (key == "root")
		{
			child.transform.SetParent(member.transform);
		}
		else
		{
			Transform transform = null;
			if (nodeDict.ContainsKey(key))
			{
				transform = nodeDict[key].transform;
			}
			if (transform == null && GetMemberChild(key) != null)
			{
				transform = GetMemberChild(key).transform;
			}
			child.transform.SetParent(transform);
			if (childDict.ContainsKey(child.name))
			{
				childDict[child.name] = null;
				childDict.Remove(child.name);
			}
			childDict.Add(child.name, child);
		}
		// Resets local position, rotation and scale so the child lines up with its new parent.
		if (toZeroPos)
		{
			child.transform.localPosition = Vector3.zero;
			child.transform.localEulerAngles = Vector3.zero;
			child.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Detaches whatever object is recorded under child's name, which may not be the instance
	/// passed in, and leaves it at the scene root without destroying it.
	/// </summary>
	public void RemoveChild(GameObject child)
	{
		GameObject value = null;
		if (childDict.TryGetValue(child.name, out value))
		{
			value.transform.parent = null;
			childDict.Remove(child.name);
		}
	}

	/// <summary>
	/// Each model path is instantiated once and cached. Later calls reactivate the cached instance
	/// and reparent it under node.
	/// </summary>
	public void CreateModel(string game_model, string node)
	{
		if (!modelDict.ContainsKey(game_model))
		{
			APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(game_model)));
			GameObject gameObject = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(game_model), StringHelper.StringToSplit(game_model));
			if (gameObject == null)
			{
				Debug.LogError((object)("FightMember.CreateModel: game_model:" + game_model + " 为空"));
				return;
			}
			GameObject value = UnityEngine.Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity);
			modelDict.Add(game_model, value);
		}
		modelDict[game_model].SetActive(value: true);
		AddChild(modelDict[game_model], node, toZeroPos: true);
	}

	public void SetModelActive(string game_model, bool active, bool release = false)
	{
		if (modelDict.ContainsKey(game_model))
		{
			modelDict[game_model].SetActive(active);
			// After release the cache entry is gone, so the next CreateModel loads a fresh
			// instance.
			if (release)
			{
				UnityEngine.Object.Destroy(modelDict[game_model]);
				modelDict.Remove(game_model);
			}
		}
		else
		{
			Debug.Log((object)("Erro:字典不存在" + game_model));
		}
	}

	public void SetActive(bool active = true)
	{
		if (!active)
		{
			SetHitBackFlag(flag: false);
		}
		if ((bool)member)
		{
			member.SetActive(active);
		}
		if ((bool)aimLine)
		{
			aimLine.SetActive(active);
		}
	}

	/// <summary>
	/// Reports true when member no longer exists.
	/// </summary>
	public bool IsActive()
	{
		if (!member)
		{
			return true;
		}
		return member.activeSelf;
	}

	/// <summary>
	/// Nodes are empty GameObjects attached through AddChild, so they also land in childDict and
	/// can parent later models.
	/// </summary>
	public void CreateNode(string game_node, string parent_node)
	{
		if (!nodeDict.ContainsKey(game_node))
		{
			GameObject gameObject = new GameObject(game_node);
			gameObject.name = game_node;
			nodeDict.Add(game_node, gameObject);
			AddChild(gameObject, parent_node, toZeroPos: true);
		}
		nodeDict[game_node].SetActive(value: true);
	}

	/// <summary>
	/// Falls back to a member child of that name, but release only destroys nodes made by
	/// CreateNode.
	/// </summary>
	public void SetNodeActive(string game_node, bool active, bool release = false)
	{
		if (nodeDict.ContainsKey(game_node))
		{
			nodeDict[game_node].SetActive(active);
			if (release)
			{
				UnityEngine.Object.Destroy(nodeDict[game_node]);
				nodeDict.Remove(game_node);
			}
		}
		else if (GetMemberChild(game_node) != null)
		{
			GetMemberChild(game_node).SetActive(active);
		}
		else
		{
			Debug.Log((object)("Erro:字典不存在" + game_node));
		}
	}

	/// <summary>
	/// The tag on the collider object decides which branch other members' triggers take.
	/// colliderObj must exist.
	/// </summary>
	public void SetNpcFlag(bool isnpc)
	{
		isNpc = isnpc;
		if (isNpc)
		{
			colliderObj.tag = "Monster";
		}
		else
		{
			colliderObj.tag = "Player";
		}
	}

	public void SetTriggerStayInterval(float interval)
	{
		if ((bool)triggerEvent)
		{
			triggerEvent.TriggerStayInterval = interval;
		}
	}

	/// <summary>
	/// Offsets use the unit right and forward axes, so (1, 2) gives one unit right and two units
	/// forward regardless of scale.
	/// </summary>
	public Vector3 GetRelativePosition(float horizontal_offect, float vertical_offect)
	{
		Vector3 result = Vector3.zero;
		if ((bool)member)
		{
			result = member.transform.position + member.transform.right * horizontal_offect + member.transform.forward * vertical_offect;
		}
		return result;
	}

	/// <summary>
	/// One SimpleMove step per call at speed units per second. SimpleMove ignores the y part of the
	/// velocity.
	/// </summary>
	public void MoveLookAtPosition(float x, float y, float z, float speed)
	{
		if (cc != null)
		{
			lookPos = new Vector3(x, y, z);
			lookDir = (lookPos - GetPosition()).normalized;
			cc.SimpleMove(lookDir * speed);
		}
	}

	private void InitWeapon()
	{
		weaponTriggerEventList.Clear();
		// Looks for "Weapon", then "Weapon1" to "Weapon9", so up to ten weapon colliders. i = 0
		// maps to the bare name.
		for (int i = 0; i <= 9; i++)
		{
			string text = ((i > 0) ? i.ToString() : string.Empty);
			weapon = GetMemberChild("Weapon" + text);
			if ((bool)weapon)
			{
				weapon.layer = LayerMask.NameToLayer("Body");
				weapon.tag = "MonsterWeapon";
				if (!weapon.TryGetComponent(out weaponBoxCollider))
				{
					weaponBoxCollider = weapon.AddComponent<BoxCollider>();
				}
				weaponBoxCollider.isTrigger = true;
				// A TriggerEvent is added on every call, even when one is already there.
				TriggerEvent triggerEvent = weapon.AddComponent<TriggerEvent>();
				triggerEvent.id = id;
				triggerEvent.onEnterAction = OnWeaponTriggerEnter;
				triggerEvent.onStayAction = OnWeaponTriggerStay;
				weaponTriggerEventList.Add(triggerEvent);
			}
		}
	}

	/// <summary>
	/// A weapon touching its own member's body is skipped by comparing ids. Entry always reports
	/// and stamps the time that OnWeaponTriggerStay throttles against.
	/// </summary>
	private void OnWeaponTriggerEnter(Collider other)
	{
		if (IsLockWeaponTriggerFlag)
		{
			return;
		}
		string tag = other.tag;
		if ((tag == "Player" || tag == "Monster") && other.gameObject.TryGetComponent<TriggerEvent>(out var component))
		{
			int arg = 0;
			arg = component.id;
			if (id != arg)
			{
				APP.EventManager.CallLuaFunc("callback_weapon_member_collision", id, arg);
				weaponTriggerLastTime = Time.time;
			}
		}
	}

	public void OnWeaponTriggerStay(Collider other)
	{
		if (IsLockWeaponTriggerFlag)
		{
			return;
		}
		string tag = other.tag;
		if ((tag == "Player" || tag == "Monster") && other.gameObject.TryGetComponent<TriggerEvent>(out var component))
		{
			int arg = 0;
			arg = component.id;
			// Staying contact repeats at most every weaponTriggerInterval, 0.5 s by default, after
			// the last report from either callback.
			if (id != arg && !(Time.time - weaponTriggerLastTime < weaponTriggerInterval))
			{
				APP.EventManager.CallLuaFunc("callback_weapon_member_collision", id, arg);
				weaponTriggerLastTime = Time.time;
			}
		}
	}

	public void SetWeaponTriggerStayInterval(float interval)
	{
		foreach (TriggerEvent weaponTriggerEvent in weaponTriggerEventList)
		{
			weaponTriggerEvent.TriggerStayInterval = interval;
		}
	}

	/// <summary>
	/// islock 1 enables the weapons: the lock clears and the weapon objects are activated. Any
	/// other value locks them and deactivates them.
	/// </summary>
	public void SetLockWeaponTrigger(int islock)
	{
		bool flag = true;
		if (islock == 1)
		{
			flag = false;
		}
		IsLockWeaponTriggerFlag = flag;
		for (int i = 0; i < weaponTriggerEventList.Count; i++)
		{
			weaponTriggerEventList[i].gameObject.SetActive(!flag);
		}
	}

	/// <summary>
	/// Unlike SetLockWeaponTrigger, 1 here locks the body trigger and any other value unlocks it.
	/// </summary>
	public void SetLockTrigger(int islock)
	{
		bool isLockTriggerFlag = false;
		if (islock == 1)
		{
			isLockTriggerFlag = true;
		}
		IsLockTriggerFlag = isLockTriggerFlag;
	}

	/// <summary>
	/// Each call instantiates a new light under the "Light" node, and lightObj keeps only the
	/// latest.
	/// </summary>
	public GameObject CreatLight(string model)
	{
		APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(model)));
		GameObject gameObject = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(model), StringHelper.StringToSplit(model));
		if (gameObject == null)
		{
			Debug.LogError((object)("FightMember.Initialize: game_model:" + model + " 为空"));
			return null;
		}
		lightObj = UnityEngine.Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity);
		AddChild(lightObj, "Light", toZeroPos: true);
		return lightObj;
	}

	public void StopMoveToMember()
	{
		moveTowardTarget = null;
	}

	private void moveToTarget()
	{
		// A fixed step per frame, so travel speed depends on frame rate, unlike TranslateToTarget.
		member.transform.position = Vector3.MoveTowards(member.transform.position, moveTowardTarget.transform.position, speed / 100f);
	}

	/// <summary>
	/// Returns the four bottom corners of the "Collider" box in world space, ordered front-right,
	/// front-left, back-right, back-left, taken through the collider's transform.
	/// </summary>
	public Vector3[] GetColliderRect()
	{
		// Bottom corners sit at center.y minus half the height. For example, size (2, 2, 4) and
		// center (0, 1, 0) give local points (±1, 0, ±2) before TransformPoint.
		Transform transform = member.GetComponent<ReferenceCollector>().Get<GameObject>("Collider").transform;
		Vector3[] array = new Vector3[4];
		if (!transform)
		{
			return array;
		}
		BoxCollider component = transform.GetComponent<BoxCollider>();
		Vector3 vector = component.size / 2f;
		Vector3 vector2 = transform.TransformPoint(component.center + VectorHelper.ToVector3(vector.x, 0f - vector.y, vector.z));
		Vector3 vector3 = transform.TransformPoint(component.center + VectorHelper.ToVector3(0f - vector.x, 0f - vector.y, vector.z));
		Vector3 vector4 = transform.TransformPoint(component.center + VectorHelper.ToVector3(vector.x, 0f - vector.y, 0f - vector.z));
		Vector3 vector5 = transform.TransformPoint(component.center + VectorHelper.ToVector3(0f - vector.x, 0f - vector.y, 0f - vector.z));
		array[0] = vector2;
		array[1] = vector3;
		array[2] = vector4;
		array[3] = vector5;
		return array;
	}

	/// <summary>
	/// A new push is ignored while one is still playing. A bullet position of zero falls back to
	/// pushing straight backward.
	/// </summary>
	public void HitBack(float bulletpos_x, float bulletpos_y, float bulletpos_z, float distance = 1f)
	{
		// Direction runs from the bullet's x and z, at the member's height, to the member. Member
		// at (0, 0, 0) and bullet at (0, 0, -2) gives (0, 0, 1), so distance 1 moves the member to
		// (0, 0, 1) over 0.2 s. The zero test includes y, while the direction ignores it.
		if (HitBackSequence == null || !HitBackSequence.IsPlaying())
		{
			HitBackSequence = DOTween.Sequence();
			Vector3 vector = VectorHelper.ToVector3(bulletpos_x, member.transform.position.y, bulletpos_z);
			Vector3 vector2 = member.transform.forward * -1f;
			if (VectorHelper.ToVector3(bulletpos_x, bulletpos_y, bulletpos_z) != Vector3.zero)
			{
				vector2 = member.transform.position - vector;
				vector2.Normalize();
			}
			Vector3 vector3 = vector2 * distance;
			HitBackSequence.Append(member.transform.DOMove(member.transform.position + vector3, 0.2f));
		}
	}

	/// <summary>
	/// Start of the builder order: InitSequence, then any AddShake, AddMove or AddScale, then
	/// PlaySequence. GotoPosition stays blocked until the built sequence completes.
	/// </summary>
	public void InitSequence(bool canMove = true)
	{
		HitBackSequence.Kill();
		HitBackSequence = DOTween.Sequence();
		AiCanMove = canMove;
		CanGotoPosition = false;
	}

	public void AddShake(float x, float z, float duration, int vir = 20)
	{
		if (HitBackSequence != null)
		{
			// Every Add* appends and then pauses, so nothing runs before PlaySequence.
			HitBackSequence.Append(member.transform.DOShakePosition(duration, VectorHelper.ToVector3(x, 0f, z), vir));
			HitBackSequence.Pause();
		}
	}

	public void AddMove(float dir_x, float dir_z, float duration, float distance = 1f)
	{
		if (HitBackSequence == null)
		{
			return;
		}
		Vector3 vector = VectorHelper.ToVector3(dir_x, 0f, dir_z);
		vector.Normalize();
		Vector3 vector2 = vector * distance;
		// The end point comes from the position when AddMove is called, not when the step plays.
		// Two queued moves of distance 1 from (0, 0, 0) therefore both aim at points one unit from
		// the origin.
		HitBackSequence.Append(member.transform.DOMove(member.transform.position + vector2, duration));
		HitBackSequence.Pause();
	}

	public void AddScale(float scale, float duration)
	{
		if (HitBackSequence != null)
		{
			HitBackSequence.Append(member.transform.DOScale(Vector3.one * scale, duration));
			HitBackSequence.Pause();
		}
	}

	public void PlaySequence()
	{
		if (HitBackSequence != null)
		{
			HitBackSequence.Play();
			// The completion callback is attached right after Play and fires once all appended
			// steps finish, restoring CanGotoPosition.
			HitBackSequence.OnComplete(onFinishSequence);
		}
	}

	private void onFinishSequence()
	{
		CanGotoPosition = AiCanMove;
	}

	public void UpdateAroundChild(string AroundName = "Around")
	{
		GameObject memberChild = GetMemberChild(AroundName);
		if ((bool)memberChild && memberChild.transform.childCount > 0)
		{
			// 180 / childCount is integer division, so children fan across a half circle. With 4
			// children the step is 45, giving 0, 45, 90 and 135. With 7 it is 25, and the last
			// child sits at 150.
			float y = 180 / memberChild.transform.childCount;
			for (int i = 0; i < memberChild.transform.childCount; i++)
			{
				memberChild.transform.GetChild(i).localEulerAngles = new Vector3(0f, (float)i * y, 0f);
			}
		}
	}

	public Vector3 GetChildPosition(string childName)
	{
		GameObject memberChild = GetMemberChild(childName);
		if ((bool)memberChild)
		{
			return memberChild.transform.position;
		}
		return Vector3.zero;
	}

	public void DoJump(float endx, float endy, float endz, float duration = 1f, float jumpPower = 1f)
	{
		if ((bool)member)
		{
			// The end point is an offset from the current position, taken as a single hop.
			Vector3 vector = member.transform.position + new Vector3(endx, endy, endz);
			member.transform.DOJump(vector, jumpPower, 1, duration).SetEase(Ease.Linear);
		}
	}

	public void SetAimPosition(float x, float y, float z)
	{
		aimPosition = VectorHelper.ToVector3(x, y, z);
	}

	public void CreateAimLine(string aim_model = "Public_VFX/aimline", string startNode = "Bullet", float distance = 100f, float width = 0.1f, string type = "line")
	{
		GameObject gameObject = null;
		// The prefab is loaded only while no LineRenderer is cached. On later calls gameObject
		// stays null, and only the line points are recomputed.
		if (lineRenderer == null)
		{
			APP.ABResources.LoadBundle(AssetBundleHelper.StringToAB(StringHelper.GetSplitAB(aim_model)));
			gameObject = GameObjectHelper.GetObjectInABPaths(StringHelper.GetSplitAB(aim_model), StringHelper.StringToSplit(aim_model));
			if (gameObject != null)
			{
				gameObject = UnityEngine.Object.Instantiate(gameObject);
				lineRenderer = gameObject.GetComponent<LineRenderer>();
			}
		}
		if (lineRenderer == null)
		{
			return;
		}
		Vector3 position = GetPosition();
		if (GetMemberChild(startNode) != null)
		{
			position = GetMemberChild(startNode).transform.position;
		}
		AddChild(gameObject, startNode, toZeroPos: true);
		// Any type other than "target" is treated as "line": it casts along the start node's
		// forward (the member's without one) and stops at the first hit, and a "Penetrating" hit
		// leaves the line as it was. The line has three points, the middle one at the halfway mark.
		if (type == "line" || !(type == "target"))
		{
			ray = new Ray(position, (GetMemberChild(startNode) != null) ? GetMemberChild(startNode).transform.forward : member.transform.forward);
			if (Physics.Raycast(ray, out hit, distance))
			{
				if (hit.transform.tag == "Penetrating")
				{
					return;
				}
				Vector3 point = hit.point;
				lineRenderer.SetPosition(0, position);
				lineRenderer.SetPosition(1, (position + point) / 2f);
				lineRenderer.SetPosition(2, point);
				lineRenderer.startWidth = width;
				lineRenderer.endWidth = width;
				lineRenderer.enabled = true;
			}
		}
		else
		{
			// Target mode draws from the start point to the position set by SetAimPosition, with
			// the middle point halfway.
			lineRenderer.SetPosition(0, position);
			lineRenderer.SetPosition(1, (position + aimPosition) / 2f);
			lineRenderer.SetPosition(2, aimPosition);
			lineRenderer.startWidth = width;
			lineRenderer.endWidth = width;
			lineRenderer.enabled = true;
		}
	}

	public void ClearAimLine()
	{
		if ((bool)lineRenderer)
		{
			lineRenderer.enabled = false;
		}
	}

	public void SetHitBackFlag(bool flag)
	{
		hitBackFlag = flag;
	}

	public void SetHitBackData(float dir_x, float dir_z, float speed)
	{
		// Direction is flattened to the ground plane and normalized. Update applies it through
		// SimpleMove while the hit-back flag is on.
		hitBackDir = VectorHelper.ToVector3(dir_x, 0f, dir_z);
		hitBackDir.Normalize();
		hitBackSpeed = speed;
	}

	public void DoRotate(float x, float y, float z, float time)
	{
		// Rotation is relative: the offset is added to the current Euler angles, as in Tween
		// "rotation".
		Vector3 vector = member.transform.eulerAngles + VectorHelper.ToVector3(x, y, z);
		member.transform.DORotate(vector, time);
	}

	/// <summary>
	/// Toggles both the projector objects given to SetShadowListObject and the body mesh's own
	/// shadow casting.
	/// </summary>
	public void SetShadowActive(bool isOn)
	{
		if ((bool)shadowProjectorObjects)
		{
			shadowProjectorObjects.SetActive(isOn);
		}
		GameObject memberChild = GetMemberChild("Body");
		if ((bool)memberChild)
		{
			SkinnedMeshRenderer component = memberChild.GetComponent<SkinnedMeshRenderer>();
			if ((bool)component)
			{
				if (isOn)
				{
					component.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				}
				else
				{
					component.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}
			}
		}
	}

	public void TranslateToTarget(GameObject target, float speed)
	{
		if ((bool)member && (bool)target)
		{
			// One step per call, scaled by Time.deltaTime. For example, speed 4 at 50 frames per
			// second moves 0.08 units per call.
			member.transform.position = Vector3.MoveTowards(member.transform.position, target.transform.position, speed * Time.deltaTime);
		}
	}
}
