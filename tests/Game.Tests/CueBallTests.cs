/*
 * Drives the cue ball (WriteBall) through FightMember on a small table of scene objects and checks
 * aiming, shots, contacts, pocketing, free-ball placement and effects. Spawn boots the game,
 * registers the cue and spark prefabs once per process, and stores the newest member's object and
 * WriteBall in go and wb. Contacts are delivered by hand through SendMessage with Collision
 * objects built in the test, and frames run only when Host.Frames is called. Dispose destroys the
 * helper objects each WriteBall created and then the member and the table parts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Issue 5: the cue ball through FightMember as the Lua scripts call it, on a table built in the scene.
public class CueBallTests : IDisposable
{
    /// <summary>
    /// This flag is static because the boot and its bundles outlive each test instance, so
    /// registering the prefabs again would add duplicate prefab objects.
    /// </summary>
    static bool prefabs;
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Each member is kept with its WriteBall so that Dispose can destroy the lines, ghost ball,
    /// ring and guide ball that the WriteBall made.
    /// </summary>
    readonly List<(FightMember, WriteBall)> members = new List<(FightMember, WriteBall)>();
    GameObject ball, wallX, hole, go;
    WriteBall wb;

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    static bool On(Component c) => c.gameObject.activeSelf;
    /// <summary>
    /// Two positions count as equal when they are less than 1e-3 apart.
    /// </summary>
    static void Near(Vector3 a, Vector3 b) => Assert.True((a - b).magnitude < 1e-3f, $"{a} != {b}");

    FightMember Spawn(int id, float x = 0, float z = 0, float face = 0)
    {
        Host.Boot();
        if (!prefabs)
        {
            prefabs = true;
            var cue = Host.Prefab("cue.ab", "WhiteBall", typeof(SphereCollider), typeof(Rigidbody), typeof(WriteBall));
            cue.tag = "Ball";
            // The 0.05 radius gives the distances the tests expect: two balls touch at 0.1 between
            // centres, so a ghost ball stops at z 0.9 before the object ball at z 1.
            cue.GetComponent<SphereCollider>().radius = 0.05f;
            Host.Prefab("particle.ab", "spark", typeof(ParticleSystem));
        }
        var m = new FightMember();
        // Arguments after the id and path are a position, then angles. In the first test, face 90
        // turns forward to +x.
        m.Initialize(id, "Cue/WhiteBall", x, 0, z, 0, face, 0);
        go = m.GetGameObject();
        members.Add((m, wb = go.GetComponent<WriteBall>()));
        Host.Frames(1);
        return m;
    }

    GameObject Part(string tag, Vector3 pos, Vector3 size, bool trigger = false)
    {
        var p = new GameObject(tag + "_" + made.Count) { tag = tag };
        p.transform.position = pos;
        made.Add(p);
        // A zero size marks an object ball: a sphere of radius 0.05 with a Rigidbody and NumBall.
        // Any other size makes a box, which is a trigger for the pocket.
        if (size == Vector3.zero)
        {
            p.AddComponent<SphereCollider>().radius = 0.05f;
            p.AddComponent<Rigidbody>();
            p.AddComponent<NumBall>();
        }
        else
        {
            var box = p.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
        }
        return p;
    }

    // Object ball at z = 1, cushions at x = 1 and z = 2, pocket at x = -1.
    void Table()
    {
        ball = Part("Ball", V(0, 0, 1), Vector3.zero);
        // This cushion is 0.1 thick, so its inner face is at x 0.95 and a ball of radius 0.05
        // stops with its centre at x 0.9.
        wallX = Part("Wall", V(1, 0, 0), V(0.1f, 0.2f, 6));
        Part("Wall", V(0, 0, 2), V(6, 0.2f, 0.1f));
        hole = Part("Hole", V(-1, 0, 0), V(0.2f, 0.2f, 0.2f), true);
    }

    /// <summary>
    /// Only the object `to` receives the message, so a two-ball contact needs one call for each
    /// side.
    /// </summary>
    static void Hit(GameObject to, GameObject other, Vector3 point, Vector3 normal) =>
        to.SendMessage("OnCollisionEnter", new Collision(other.GetComponent<Collider>(), new ContactPoint(point, normal)));

    public void Dispose()
    {
        foreach (var (m, w) in members)
        {
            w.vLineList.ForEach(l => Object.Destroy(l.gameObject));
            w.vGuideLine.ForEach(l => Object.Destroy(l.gameObject));
            Object.Destroy(w.virtualBall);
            Object.Destroy(w.freeBallRing);
            Object.Destroy(w.guideBall);
            m.Dispose();
        }
        made.ForEach(Object.Destroy);
    }

    [Fact]
    public void SpawnAndDispose()
    {
        var m = Spawn(3, 1, 2, 90);
        var fx = m.GetEffectObj();
        Assert.Equal("WhiteBall(3)", go.name);
        Assert.Equal("WhiteBall(3)_effect_list", fx.name);
        Assert.Equal(3, wb._luaId);
        Near(go.transform.position, V(1, 0, 2));
        Near(go.transform.forward, Vector3.right);
        // Three aim lines are made from two prefabs, and Line_0 is used twice.
        Assert.Equal(new[] { "Line_0(Clone)", "Line_1(Clone)", "Line_0(Clone)" }, wb.vLineList.ConvertAll(l => l.name));
        Assert.False(wb.virtualBall.activeSelf || wb.freeBallRing.activeSelf);
        m.SetPosition(2, 0, 5);
        Host.Frames(1);
        Near(fx.transform.position, V(2, 0, 5));
        // Dispose must remove exactly one onUpdate handler. If it removes the last one the
        // delegate becomes null, which the check below counts as 0.
        int n = GameLoop.onUpdate.GetInvocationList().Length;
        m.Dispose();
        // Destroyed objects compare equal to null through Unity's overloaded ==.
        Assert.True(go == null && fx == null && m.GetGameObject() == null);
        Assert.Equal(n - 1, GameLoop.onUpdate?.GetInvocationList().Length ?? 0);
    }

    [Fact]
    public void AimLinePreview()
    {
        Table();
        var m = Spawn(4);
        var lines = wb.vLineList;
        // The 2D direction (0, 1) maps to +z on the table, so the ghost ball stops at 1 - 0.1 =
        // 0.9.
        m.ShowAimLine(new(0, 1), 10);
        Assert.True(lines.TrueForAll(On) && wb.virtualBall.activeSelf);
        Near(wb.virtualBall.transform.position, V(0, 0, 0.9f));
        Near(lines[0].GetPosition(1), V(0, 0, 0.9f));
        Near(lines[1].transform.position, V(0, 0.03f, 1));
        Near(lines[1].GetPosition(1), V(0, 0, 0.9f));
        // The aim preview records the transform id of the ball it predicts hitting.
        Assert.Equal(ball.transform.GetInstanceID(), wb.onceID);

        m.ShowAimLine(new(1, 0), 10);
        Assert.True(On(lines[0]) && !On(lines[1]) && !On(lines[2]));
        Near(wb.virtualBall.transform.position, V(0.9f, 0, 0));
        m.ShowAimLine(new(-1, 0), 10);
        Assert.True(On(lines[0]) && wb.virtualBall.activeSelf);
        // The pocket box spans x from -1.1 to -0.9, so a ghost ball of radius 0.05 touches it with
        // its centre at -0.85.
        Near(wb.virtualBall.transform.position, V(-0.85f, 0, 0));
        m.HideAimLine();
        Assert.False(lines.Exists(On) || wb.virtualBall.activeSelf);
    }

    [Fact]
    public void GuideLinePreview()
    {
        Table();
        var m = Spawn(6);
        m.InitGuideLine();
        var lines = wb.vGuideLine;
        Assert.Equal(new[] { "Line_2(Clone)", "Line_1(Clone)", "Line_2(Clone)" }, lines.ConvertAll(l => l.name));
        Assert.False(wb.guideBall.activeSelf);
        m.ShowGuideLine(new(0, 1), 10);
        Assert.True(lines.TrueForAll(On) && wb.guideBall.activeSelf);
        Near(wb.guideBall.transform.position, V(0, 0, 0.9f));
        // Unlike the aim line, the guide line leaves onceID at -1.
        Assert.Equal(-1, wb.onceID);
        m.HideGuideLine();
        // Cushion: guide line 0 only, not the aim line.
        m.ShowGuideLine(new(1, 0), 10);
        Assert.True(On(lines[0]) && !On(wb.vLineList[0]));
        Near(wb.guideBall.transform.position, V(0.9f, 0, 0));
        m.HideGuideLine();
        Assert.False(lines.Exists(On) || wb.guideBall.activeSelf);
    }

    [Fact]
    public void ShotNeedsAimDecaysAndStops()
    {
        Table();
        var m = Spawn(7);
        // A shot made without an aim preview first does nothing: both speed and velocity stay
        // zero.
        m.HitBall(10, new(0, 1), 0, 0, 0);
        Assert.True(wb.ballRgb.velocity == Vector3.zero && wb.speed == 0);
        m.SetWriteBallProperty(0.01f, 0.5f, 1, 0.2f);
        m.SetBallProperty(0.5f, 0.1f, 0.2f, 0.05f);
        m.ShowAimLine(new(0, 1), 10);
        m.HitBall(10, new(0, 1), 0, 0.5f, 0.5f);
        Assert.Equal(8f, wb.speed, 4);
        Near(wb.ballRgb.velocity, V(0, 0, 8));
        Host.Frames(1);
        // Move damping 0.5 halves the speed; side spin 10*0.03*0.5*0.5 less 20% goes to -x.
        Near(wb.ballRgb.velocity, V(-0.06f, 0, 4));
        Assert.False(m.IsStop());
        // Sixty frames of damping bring the velocity to exactly zero, not just close to it.
        Host.Frames(60);
        Assert.Equal(Vector3.zero, wb.ballRgb.velocity);
        Assert.True(m.IsStop());
        // Forward spin that touches no ball stops too.
        m.SetWriteBallProperty(0.01f, 0.03f, 1, 0.2f);
        m.ShowAimLine(new(1, 0), 10);
        m.HitBall(5, new(1, 0), 0.4f, 0.5f, 0.5f);
        Host.Frames(60);
        Assert.True(m.IsStop() && wb.ballRgb.velocity == Vector3.zero);
    }

    [Fact]
    public void CushionAndBallContacts()
    {
        Table();
        // This ball sits 0.1 from the cue ball's centre along (0.8, -0.6), so the two touch at
        // 36.87 degrees off the +x shot.
        var cut = Part("Ball", V(0.08f, 0, -0.06f), Vector3.zero);
        var m = Spawn(8);
        m.SetWriteBallProperty(0.01f, 0.03f, 10, 0.05f);
        m.SetBallProperty(0.01f, 0.1f, 0.25f, 0.05f);

        // Cushion: damped, reflected, turned by the side spin (10*10*0.3 = 30 degrees); a turn of
        // 50 would head back into the cushion after the 45 degree rebound and is dropped.
        foreach (var (left, turn) in new[] { (0.3f, 30f), (0.5f, 0f) })
        {
            m.ShowAimLine(new(1, 1), 10);
            Vector3 d = wb.hitDir;
            m.HitBall(10, new(1, 1), 0, left, 0);
            Hit(go, wallX, V(0.95f, 0, 0.9f), Vector3.left);
            Assert.Equal(7.5f, wb.speed, 4);
            // This is the signed angle about +y from the mirrored aim direction to the new move
            // direction.
            Assert.Equal(turn, Vector3.SignedAngle(Vector3.Reflect(d, Vector3.left), wb.moveDir, Vector3.up), 1);
        }

        // Unpredicted cut at 36.87 degrees: cos 0.8 of the speed to the object ball.
        m.ShowAimLine(new(1, 0), 10);
        m.HitBall(10, new(1, 0), 0, 0, 0);
        Hit(go, cut, Vector3.zero, Vector3.zero);
        Hit(cut, go, Vector3.zero, Vector3.zero);
        // The values are 0.9 of the ideal split: 10 × 0.8 = 8 along (0.8, -0.6) becomes 7.2,
        // giving (5.76, -4.32). The rest, 6 along (0.6, 0.8), becomes 5.4, giving (3.24, 4.32).
        // The head-on case below shows the same factor, as 9 from 10.
        Near(cut.GetComponent<Rigidbody>().velocity, V(5.76f, 0, -4.32f));
        Near(wb.ballRgb.velocity, V(3.24f, 0, 4.32f));

        // Predicted head-on: all the speed passes on, with the fire flag and the click.
        m.ShowAimLine(new(0, 1), 10);
        // The fire flag is set before the shot. After the contact it shows on the object ball's
        // NumBall and is cleared on the cue ball.
        m.FireBall();
        m.HitBall(10, new(0, 1), 0, 0, 0);
        Hit(go, ball, V(0, 0, 0.95f), Vector3.back);
        Hit(ball, go, V(0, 0, 0.95f), Vector3.forward);
        Near(ball.GetComponent<Rigidbody>().velocity, V(0, 0, 9));
        Near(wb.ballRgb.velocity, Vector3.zero);
        Assert.True(ball.GetComponent<NumBall>().isFire);
        Assert.False(wb.bFireBall);
        // The audio source is found by the name of its object.
        var audio = GameObject.Find("FightMusicManager").GetComponent<AudioSource>();
        Assert.True(audio.isPlaying && audio.volume > 0);
        Assert.Equal("BallCollider", audio.clip.name);
    }

    [Fact]
    public void PocketingReportsToLua()
    {
        Table();
        // The pocket's name is the one the Lua callback reports in the log.
        hole.name = "Hole_9";
        var m = Spawn(9);
        m.ShowAimLine(new(-1, 0), 10);
        m.HitBall(10, new(-1, 0), 0, 0, 0);
        Assert.Equal(10f, wb.speed);
        // Leaving contact with a ball raises the count of balls touched.
        go.SendMessage("OnCollisionExit", new Collision(ball.GetComponent<Collider>()));
        Assert.Equal(1, wb.colliderBallNum);
        go.SendMessage("OnTriggerEnter", hole.GetComponent<Collider>());
        // Entering the pocket trigger stops the cue ball and hides it.
        Assert.True(wb.ballRgb.velocity == Vector3.zero && wb.speed == 0 && !go.activeSelf);
        Assert.True(m.IsStop());
        Assert.Contains("callback_goal_event_message ball 0 goal Hole_9", Host.Log);
    }

    [Fact]
    public void FreeBallPlacement()
    {
        Table();
        var m = Spawn(10);
        // These are positions a placed ball must keep clear of.
        var near = new List<Vector3> { ball.transform.position };
        m.OpenFreeBall();
        Assert.True(wb.freeBallRing.activeSelf && !m.GetEffectObj().activeSelf);

        m.StartFreeBall();
        Assert.True(!go.activeSelf && wb.virtualBall.activeSelf && wb.virBall.isFreeBall && m.IsStop());
        // The y of 9 is ignored: the ring goes to y 0.06 and the ball to y 0.
        m.VirtualBallMove(V(0.5f, 9, -0.5f));
        Near(wb.freeBallRing.transform.position, V(0.5f, 0.06f, -0.5f));
        m.OverFreeBall(near);
        Near(go.transform.position, V(0.5f, 0, -0.5f));
        Assert.True(go.activeSelf && !wb.virtualBall.activeSelf && !wb.virBall.isFreeBall);

        // Refused: within 0.13 of a listed ball.
        m.StartFreeBall();
        // This point is 0.05 from the object ball, inside the 0.13 limit, so the ball keeps its
        // old spot and the ring returns to it.
        m.VirtualBallMove(V(0, 0, 0.95f));
        m.OverFreeBall(near);
        Near(go.transform.position, V(0.5f, 0, -0.5f));
        Near(wb.freeBallRing.transform.position, go.transform.position);

        // Refused: the ghost ball overlaps a cushion.
        m.StartFreeBall();
        m.VirtualBallMove(V(0.9f, 0, 0));
        // A contact on the ghost ball sets isCollider, which makes OverFreeBall refuse the spot
        // even with an empty list.
        Hit(wb.virtualBall, wallX, V(0.95f, 0, 0), Vector3.left);
        Assert.True(wb.virBall.isCollider);
        m.OverFreeBall(new List<Vector3>());
        Near(go.transform.position, V(0.5f, 0, -0.5f));
        Assert.True(go.activeSelf && !wb.virtualBall.activeSelf && !wb.virBall.isCollider);

        // Accepted once the ghost ball has left the cushion again.
        m.StartFreeBall();
        Hit(wb.virtualBall, wallX, V(0.95f, 0, 0), Vector3.left);
        m.VirtualBallMove(V(0.3f, 0, 0));
        // The exit message clears isCollider, so the spot at x 0.3 is accepted.
        wb.virtualBall.SendMessage("OnCollisionExit", new Collision(wallX.GetComponent<Collider>()));
        m.OverFreeBall(near);
        Near(go.transform.position, V(0.3f, 0, 0));

        m.CloseFreeBall();
        Assert.True(!wb.freeBallRing.activeSelf && m.GetEffectObj().activeSelf);
    }

    [Fact]
    public void Effects()
    {
        var m = Spawn(11);
        var fx = m.GetEffectObj();
        m.PlayParticle("spark");
        var ps = fx.transform.GetChild(0).GetComponent<ParticleSystem>();
        Assert.True(ps.isPlaying);
        ps.Stop();
        // Playing the same effect again restarts the existing child rather than adding a second
        // one.
        m.PlayParticle("spark");
        Assert.Equal(1, fx.transform.childCount);
        Assert.True(ps.isPlaying);
        var mark = new GameObject("mark");
        m.AddEffect(mark, 0, 0.1f, 0);
        Assert.Same(fx.transform, mark.transform.parent);
        Near(mark.transform.localPosition, V(0, 0.1f, 0));
        m.AddEffectBall("spark");
        // The three children are the spark, the mark and the one AddEffectBall added.
        Assert.Equal(3, fx.transform.childCount);
    }
}
