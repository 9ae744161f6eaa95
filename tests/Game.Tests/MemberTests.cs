/*
 * Tests FightMember on a character prefab built in code: transforms and queries, child nodes and
 * models, tweens and motion, aim lines, trigger reports to Lua, and touch, bowling, animation,
 * flash, shadow and sound. Spawn boots the host and registers a "Hero" prefab in tmember.ab with
 * the needed components and named child nodes, then initializes a member at P from "TMember/Hero".
 * Drop runs one frame, disposes the member and destroys the extra objects. Timed checks advance
 * Host.Frames and compare vectors within 1e-3 through Near. N counts log lines by prefix, so
 * trigger tests compare counts taken before and after.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MemberTests
{
    /// <summary>
    /// Every member spawns here; the expected positions are written relative to P.
    /// </summary>
    static readonly Vector3 P = new Vector3(500, 0, 0);
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 1e-3f, a + " vs " + b);
    /// <summary>
    /// Counts every log line that starts with s, so assertions compare against an earlier count
    /// rather than a total.
    /// </summary>
    static int N(string s) => Host.Log.Count(l => l.StartsWith(s));

    // A character prefab: parts on the root, children registered in its ReferenceCollector.
    static FightMember Spawn(int id, out GameObject go)
    {
        Host.Boot();
        var pre = Host.Prefab("tmember.ab", "Hero", typeof(WriteBall), typeof(SphereCollider), typeof(Rigidbody), typeof(Animator), typeof(AudioSource), typeof(CharacterController), typeof(CharacterCtrl), typeof(BowlingCtrl), typeof(ReferenceCollector));
        // By default a child hangs under the prefab root and is registered in its
        // ReferenceCollector under its own name. Children given a parent, such as A0 to A3 under
        // Around, are not registered.
        GameObject Child(string n, Vector3 at = default, Transform parent = null)
        {
            var c = new GameObject(n);
            c.transform.SetParent(parent ?? pre.transform); c.transform.localPosition = at;
            if (parent == null) pre.GetComponent<ReferenceCollector>().data.Add(new ReferenceCollectorData { key = n, gameObject = c });
            return c;
        }
        // A box centred one unit up, 1 by 2 by 1, gives a 1 by 1 footprint whose bottom is at the
        // member's feet and whose top is two units up.
        var box = Child("Collider").AddComponent<BoxCollider>();
        box.center = Vector3.up; box.size = V(1, 2, 1);
        var body = Child("Body");
        body.AddComponent<SkinnedMeshRenderer>(); body.AddComponent<AboutVFXGhostTrail>();
        // Center sits one unit up, Bullet at (0, 1, 0.6) and Weapon one unit right; position
        // queries and aim lines are checked against these offsets.
        Child("Character"); Child("Center", Vector3.up); Child("Bullet", V(0, 1, 0.6f));
        Child("Weapon", Vector3.right); Child("Light");
        var around = Child("Around");
        for (int i = 0; i < 4; i++) Child("A" + i, default, around.transform);
        APP.ABResources.GetAssetBundle("tmember.ab").AddAsset("Hero", pre); // children added since become assets too
        // The arguments are the id, the asset path, the position and three euler angles.
        var m = new FightMember(); m.Initialize(id, "TMember/Hero", P.x, P.y, P.z, 0, 0, 0);
        go = m.GetGameObject(); return m;
    }

    static void Drop(FightMember m, GameObject go, params Object[] more)
    {
        Host.Frames(1);
        // WriteBall is read before Dispose, because after Dispose GetGameObject returns null.
        var w = go.GetComponent<WriteBall>(); m.Dispose();
        // Destroys the WriteBall's line objects, virtual ball and ring along with the extra
        // objects the test passes in.
        foreach (var o in more.Concat(w.vLineList.Select(l => l.gameObject)).Append(w.virtualBall).Append(w.freeBallRing)) Object.Destroy(o);
    }

    [Fact]
    public void TransformAndQueries()
    {
        var m = Spawn(7, out var go);
        // GetScreenPosition uses the camera tagged MainCamera, placed here at P.
        var cam = new GameObject("TCam") { tag = "MainCamera" };
        cam.AddComponent<Camera>().transform.position = P;
        var p = V(P.x, 1, 10);
        m.SetPosition(p.x, p.y, p.z);
        // Body and Center both sit one unit above the position; the height point is two units up,
        // at the top of the collider.
        Near(m.GetBodyPosition(), p + Vector3.up); Near(m.GetCenterPosition(), p + Vector3.up);
        Near(m.GetHeightPosition(), p + 2 * Vector3.up); Near(m.GetChildPosition("Bullet"), p + V(0, 1, 0.6f));
        // The point lies three units along +x at the member's height, so the yaw toward it is 90.
        Assert.Equal(90f, m.GetPosToMemberEuler(p + V(3, 1, 0.6f)).y, 2);
        // The screen position must match that fixed point of the screen, converted into FairyGUI
        // root coordinates.
        var s = m.GetScreenPosition() - FairyGUI.GRoot.inst.GlobalToLocal(new Vector2(Screen.width / 2f, Screen.height * 0.413397f));
        Assert.True(s.magnitude < 0.1f);
        var t = new GameObject("TTarget");
        t.transform.position = p + 4 * Vector3.right;
        // LookAtTarget returns the target's position at once; the turn itself only completes after
        // frames have run.
        Near(m.LookAtTarget(t, false), t.transform.position);
        Host.Frames(8);
        Assert.Equal(90f, m.GetRotation().y, 2); Near(m.GetForward(), Vector3.right);
        m.SetFace(0, 180, 0);
        // After turning to yaw 180, right is world left, and GetRelativePosition(1, 2) puts 1
        // along right and 2 along forward: p + (-1, 0, -2).
        Near(m.GetRight(), Vector3.left); Near(m.GetRelativePosition(1, 2), p + V(-1, 0, -2));
        var r = m.GetColliderRect();
        // Before any turn or scale, r[0] is the minimum and r[3] the maximum corner of the
        // footprint, at the collider's bottom, y = p.y.
        Near(r[0], p + V(-0.5f, 0, -0.5f)); Near(r[3], p + V(0.5f, 0, 0.5f));
        m.SetEulerAngles(0, 90, 0); Near(m.GetRight(), Vector3.back);
        m.SetScale(2, 2, 2); Near(m.GetScale(), 2 * Vector3.one);
        Near(m.GetColliderRect()[0], p + V(1, 0, -1)); // turned and scaled with the collider
        Assert.Equal(7, m.GetMemberId());
        Drop(m, go, cam, t);
        // After disposal the position queries still return the last position, and the center
        // position falls back to it.
        Assert.Null(m.GetGameObject()); Near(m.GetPosition(), p); Near(m.GetCenterPosition(), p);
    }

    [Fact]
    public void Children()
    {
        var m = Spawn(9, out var go);
        // Gun and Lamp are needed by CreateModel and CreatLight below.
        Host.Prefab("tmember.ab", "Gun"); Host.Prefab("tmember.ab", "Lamp");
        Transform C(string n) => go.transform.Find(n);
        GameObject a = new GameObject("TA"), b = new GameObject("TB");
        a.transform.position = Vector3.one;
        // CreateNode makes Hand under Bullet. With its third argument true, AddChild zeroes the
        // local position of a, which started at (1, 1, 1).
        m.CreateNode("Hand", "Bullet"); m.AddChild(a, "Hand", true);
        Assert.Same(C("Bullet/Hand"), a.transform.parent); Near(a.transform.localPosition, Vector3.zero);
        // The name "root" attaches to the member's own transform.
        m.AddChild(b, "root", false); Assert.Same(go.transform, b.transform.parent);
        m.RemoveChild(a); Assert.Null(a.transform.parent);
        var hand = C("Bullet/Hand").gameObject;
        m.SetNodeActive("Hand", false); Assert.False(hand.activeSelf);
        // With the third argument true, the node is destroyed instead of hidden; Unity's == treats
        // the destroyed object as null.
        m.SetNodeActive("Hand", false, true); Assert.True(hand == null);
        m.CreateModel("TMember/Gun", "Weapon");
        var gun = C("Weapon/Gun(Clone)").gameObject;
        m.SetModelActive("TMember/Gun", false); Assert.False(gun.activeSelf);
        // Creating the same model again shows the existing instance instead of adding a second
        // one, so Weapon still has one child.
        m.CreateModel("TMember/Gun", "Weapon"); Assert.True(gun.activeSelf && C("Weapon").childCount == 1);
        m.SetModelActive("TMember/Gun", false, true); Assert.True(gun == null);
        Assert.Same(C("Light"), m.CreatLight("TMember/Lamp").transform.parent);
        m.SetNodeActive("Light", false); Assert.False(C("Light").gameObject.activeSelf);
        m.SetActive(false); Assert.False(m.IsActive());
        m.SetActive(true); m.UpdateAroundChild();
        // UpdateAroundChild turns Around's four children to 0, 45, 90 and 135 degrees of yaw;
        // adding 0.5 rounds the value before the int cast.
        Assert.Equal(new[] { 0, 45, 90, 135 }, Enumerable.Range(0, 4).Select(i => (int)(C("Around").GetChild(i).localEulerAngles.y + 0.5f)));
        Drop(m, go, a);
    }

    [Fact]
    public void Motion()
    {
        var m = Spawn(11, out var go);
        var t = go.transform;
        // The node name "None" targets the member's root and "Body" the named child; all three
        // tweens must finish within six frames.
        m.Tween("Body", "position", P.x, 2, 0, 0.1f); m.Tween("None", "rotation", 0, 90, 0, 0.1f); m.Tween("None", "scale", 2, 2, 2, 0.1f);
        Host.Frames(6);
        Near(t.Find("Body").position, P + 2 * Vector3.up); Near(t.forward, Vector3.right); Near(t.localScale, 2 * Vector3.one);
        // The rotate and the jump run together; the jump must lift the member above 0.5 partway
        // through.
        m.DoRotate(0, 90, 0, 0.1f); m.DoJump(2, 0, 0, 0.2f, 1);
        Host.Frames(5); Assert.True(t.position.y > 0.5f);
        var q = P + 2 * Vector3.right;
        // DoRotate adds to the current yaw: 90 from the tween plus 90 more turns forward to world
        // back.
        Host.Frames(6); Near(t.position, q); Near(t.forward, Vector3.back);
        // The hit back moves the member one unit along +z, away from the point given three units
        // behind it.
        m.HitBack(q.x, 0, q.z - 3, 1);
        Host.Frames(11); Near(t.position, q += Vector3.forward);
        int reached = 0;
        // On arrival the callback receives the member id, 11.
        m.SetSpeed(10); m.GotoPosition(q.x, 0, q.z + 1, id => reached = id);
        Host.Frames(6); Near(t.position, q += Vector3.forward); Assert.Equal(11, reached);
        // Stopping after two frames leaves the member 0.4 along x toward the goal.
        m.GotoPosition(q.x + 1, 0, q.z); Host.Frames(2); m.Stop();
        Host.Frames(6); Near(t.position, q + 0.4f * Vector3.right); m.SetPosition(q.x, q.y, q.z);
        // The shake, move and scale are queued and do nothing until PlaySequence runs. The queued
        // move ends two units along +x and the scale ends at 3.
        m.InitSequence(); m.AddShake(0.3f, 0.3f, 0.1f); m.AddMove(1, 0, 0.1f, 2); m.AddScale(3, 0.1f);
        m.GotoPosition(q.x + 5, 0, q.z); // blocked until the sequence ends
        Host.Frames(3); Near(t.position, q);
        m.PlaySequence();
        Host.Frames(20); Near(t.position, q += 2 * Vector3.right); Near(t.localScale, 3 * Vector3.one);
        // With the flag on, the member moves from its hit-back data; after the flag is cleared it
        // rests one unit along -z.
        m.SetHitBackData(0, -2, 5); m.SetHitBackFlag(true);
        Host.Frames(10); m.SetHitBackFlag(false);
        Host.Frames(3); Near(t.position, q += Vector3.back);
        // The die-fly first lifts the member above the ground, then lands it two units along +x,
        // away from the x given.
        m.SetDieFly(q.x - 3, 0, q.z, 1, 2, 5, 0.2f, 2);
        Host.Frames(5); Assert.True(t.position.y > q.y + 0.5f);
        Host.Frames(8); Near(t.position, q += 2 * Vector3.right);
        var target = new GameObject("TT");
        target.transform.position = q + 5 * Vector3.forward;
        // TranslateToTarget moves at once, before any frame: 0.2 units toward a target five units
        // ahead.
        m.TranslateToTarget(target, 10); Near(t.position, q + 0.2f * Vector3.forward);
        Drop(m, go, target);
    }

    [Fact]
    public void AimLine()
    {
        var m = Spawn(13, out var go);
        // The wall sits at z 5 with a depth of 1, so its near face is at z 4.5 and blocks "line"
        // aims.
        var wall = new GameObject("TWall") { tag = "Wall" };
        wall.AddComponent<BoxCollider>().size = V(4, 4, 1);
        wall.transform.position = P + V(0, 1, 5);
        // Starts the aim at the Bullet node with a maximum length of 100 and a width of 0.2.
        void Aim(string type) => m.CreateAimLine("Public_VFX/aimline", "Bullet", 100, 0.2f, type);
        m.CreateAimLine("Public_VFX/none"); // no model: nothing made
        m.SetAimPosition(P.x + 3, 0, 8); Aim("line");
        var line = go.GetComponentInChildren<LineRenderer>();
        // The line runs from Bullet (z 0.6) to the wall face (z 4.5); the middle point at 2.55 is
        // their average.
        Assert.True(line.enabled && line.startWidth == 0.2f); Near(line.GetPosition(0), P + V(0, 1, 0.6f));
        Near(line.GetPosition(1), P + V(0, 1, 2.55f)); Near(line.GetPosition(2), P + V(0, 1, 4.5f));
        m.ClearAimLine(); Assert.False(line.enabled);
        // With a maximum length of 3 the wall is out of reach, so no line is drawn.
        m.CreateAimLine("Public_VFX/aimline", "Bullet", 3); Assert.False(line.enabled); // the wall is beyond 3
        m.CreateAimLine("Public_VFX/aimline", "None"); Assert.True(line.enabled); Near(line.GetPosition(2), P + V(0, 0, 4.5f)); m.ClearAimLine(); // no start node: from the member
        // A wall tagged Penetrating stops a "line" aim from being drawn at all.
        wall.tag = "Penetrating"; Aim("line"); Assert.False(line.enabled);
        // The "target" type ends the line at the aim position set earlier.
        Aim("target"); Assert.True(line.enabled); Near(line.GetPosition(2), V(P.x + 3, 0, 8));
        Drop(m, go, wall);
    }

    [Fact]
    public void TriggersToLua()
    {
        var m = Spawn(15, out var go);
        Host.Frames(60);
        GameObject col = go.transform.Find("Collider").gameObject, weapon = go.transform.Find("Weapon").gameObject;
        // The id of the TriggerEvent on the other object is the second id in the report.
        Collider Other(string tag, int id) { var o = new GameObject("T" + tag) { tag = tag }; o.AddComponent<TriggerEvent>().id = id; return o.AddComponent<BoxCollider>(); }
        Collider pl = Other("Player", 16), ob = Other("Obstacle", 30);
        // The NPC flag retags the Collider node as Monster and moves Weapon to the Body layer.
        m.SetNpcFlag(true); Assert.Equal("Monster", col.tag); Assert.Equal(LayerMask.NameToLayer("Body"), weapon.layer);
        string mm = "callback_member_member_collision 15 16", mo = "callback_member_obstacle_collision 15 30", wm = "callback_weapon_member_collision 15 ";
        int a = N(mm), b = N(mo), c = N(wm);
        void Enter(GameObject g, Collider o) => g.SendMessage("OnTriggerEnter", o);
        void Stay(GameObject g, Collider o) => g.SendMessage("OnTriggerStay", o);
        // A second enter from the same player right after the first is not reported, nor is a stay
        // right after the obstacle's enter; one report each.
        Enter(col, pl); Enter(col, pl); Enter(col, ob); Stay(col, ob);
        Assert.Equal((a + 1, b + 1), (N(mm), N(mo)));
        Host.Frames(6);
        // A stay is reported only when the stay interval has passed since the last report: six
        // frames are not enough for an interval of 1, but are for 0.1.
        m.SetTriggerStayInterval(1); Stay(col, ob); Assert.Equal(b + 1, N(mo));
        m.SetTriggerStayInterval(0.1f); Stay(col, ob); Assert.Equal(b + 2, N(mo));
        Host.Frames(55);
        // A lock value of 1 suppresses both member and obstacle enters; after unlocking, a new
        // enter from the player is reported.
        m.SetLockTrigger(1); Enter(col, pl); Enter(col, ob); Assert.Equal((a + 1, b + 2), (N(mm), N(mo)));
        m.SetLockTrigger(0); Enter(col, pl); Assert.Equal(a + 2, N(mm));
        Enter(weapon, pl); Assert.Equal(c, N(wm)); // locked until SetLockWeaponTrigger(1)
        m.SetLockWeaponTrigger(1);
        Enter(weapon, col.GetComponent<Collider>()); // its own id: no report
        // The weapon reports the enter, but not the stay that follows at once.
        Enter(weapon, pl); Stay(weapon, pl); Assert.Equal(c + 1, N(wm));
        m.SetWeaponTriggerStayInterval(2);
        // After 30 frames a stay is still held back by an interval of 2, but a later one passes
        // with 0.1.
        Host.Frames(30); Stay(weapon, pl); Assert.Equal(c + 1, N(wm));
        m.SetWeaponTriggerStayInterval(0.1f); Stay(weapon, pl); Assert.Equal(c + 2, N(wm));
        // Unlocking the weapon trigger with 0 also hides the Weapon object.
        m.SetLockWeaponTrigger(0); Assert.False(weapon.activeSelf);
        m.SetNpcFlag(false); Assert.Equal("Player", col.tag);
        Drop(m, go, pl.gameObject, ob.gameObject);
    }

    [Fact]
    public void CharacterBowlingLookSound()
    {
        // Writes an empty clip so PlayAudio("hit") can find one under Resources/Audio.
        string dir = Application.dataPath + "/Resources/Audio/";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "hit.wav", ""); // hero_walk ships with the game
        var m = Spawn(17, out var go);
        Transform t = go.transform; var au = go.GetComponent<AudioSource>();
        // Touching starts the walk and plays hero_walk on a loop.
        m.SetSpeed(5); m.TouchBegin(0, 1); Assert.True(au.isPlaying && au.loop && au.clip.name == "hero_walk");
        Host.Frames(10); m.TouchEnd();
        // After TouchEnd the member has moved one unit along -z and the walk sound is stopped with
        // its clip cleared.
        Host.Frames(5); Near(t.position, P + Vector3.back); Assert.True(!au.isPlaying && au.clip == null);
        m.PlayAudio("hit", false); Assert.True(au.isPlaying && !au.loop && au.clip.name == "hit");
        // The empty clip has ended after one frame.
        Host.Frames(1); Assert.False(au.isPlaying);
        // Moves at once 0.2 units toward the point, which lies on the member's own z line.
        m.MoveLookAtPosition(P.x + 10, 0, -1, 10); Near(t.position, P + V(0.2f, 0, -1));
        m.SetMaxLeftRight(2); m.SetBowlingTouch(true, 1);
        // Touch state 1 sets x to 2, the limit given to SetMaxLeftRight.
        Host.Frames(1); Assert.Equal((1, 2f), (m.GetBowlingTouchState(), t.position.x));
        m.SetBowlingTouch(false, 2); m.SetPosition(P.x, 0, 0);
        // With state 2, a later SetPosition keeps its x.
        Host.Frames(1); Assert.Equal((2, P.x), (m.GetBowlingTouchState(), t.position.x));
        m.PlayAnimation("Run", 50);
        var an = go.GetComponent<Animator>();
        // The speed 50 gives an animator speed of 0.5, so it is read as a percentage.
        Assert.True(an.GetCurrentAnimatorStateInfo(0).IsName("Run") && an.speed == 0.5f);
        var body = t.Find("Body");
        var rd = body.GetComponent<SkinnedMeshRenderer>();
        m.DoFlash(0.1f, 1);
        // The flash drives _Fresnel above 0.9 and then back to 0.
        Host.Frames(5); Assert.True(rd.material.GetFloat("_Fresnel") > 0.9f);
        Host.Frames(6); Assert.Equal(0f, rd.material.GetFloat("_Fresnel"));
        var shadow = new GameObject("TShadow"); m.SetShadowListObject(shadow);
        m.SetGhostTrail(true); m.SetShadowActive(false);
        // The ghost trail turns on for Body, shadow casting is switched off on its renderer, and
        // the shadow object set earlier is hidden.
        Assert.True(body.GetComponent<AboutVFXGhostTrail>().openGhostTrail && rd.shadowCastingMode == UnityEngine.Rendering.ShadowCastingMode.Off && !shadow.activeSelf);
        // A member without those parts (the cue ball) initializes and ignores them.
        Host.Prefab("tmember.ab", "Cue", typeof(WriteBall));
        var cue = new FightMember();
        cue.Initialize(18, "TMember/Cue", P.x, 0, -20, 0, 0, 0);
        // Each call must pass without the missing parts, and the bowling touch state stays 0.
        cue.TouchBegin(1, 1); cue.PlayAnimation("Run"); cue.DoFlash(); cue.SetGhostTrail(true); cue.SetShadowActive(true);
        Assert.Equal(0, cue.GetBowlingTouchState());
        Drop(cue, cue.GetGameObject()); Drop(m, go, shadow);
    }
}
