/*
 * Tests FightObstacle and FightProp against prefabs built once into ttable.ab: a box, two kinds of
 * pin, a numbered ball, a sprite icon, and a wall with holes and particles. A spark prefab, a
 * sprite atlas file and a material file are also added. Setup boots the host for every test but
 * builds these assets only once, guarded by the static flag made. Obs creates an obstacle from
 * "TTable/" plus the model name, with a given position, tag and yaw. The tests cover setters and
 * disposal, holes and particles, ball rolling, rebounds and pocketing, effects, collision reports
 * to Lua, collider rectangles, and a prop's jumps, flights and reuse.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableTests
{
    const string B = "ttable.ab";
    /// <summary>
    /// Static, so the bundle contents are built once per test run, even though xUnit creates a new
    /// instance for each test.
    /// </summary>
    static bool made;

    static void Setup()
    {
        Host.Boot();
        if (made) return;
        made = true;
        // A 2 by 1 by 4 box; ColliderRectFromBox checks its footprint.
        Prefab("Box", go => go.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4), typeof(BoxCollider), typeof(Rigidbody), typeof(Animator));
        Prefab("Pin", null, typeof(SphereCollider));
        Prefab("PinT", go => go.GetComponent<Collider>().isTrigger = true, typeof(SphereCollider));
        // Ball number 3 shows up in GetBallNum and in the goal message.
        Prefab("Ball", go => go.GetComponent<NumBall>()._nBallNum = 3, typeof(SphereCollider), typeof(Rigidbody), typeof(NumBall), typeof(MeshRenderer));
        Prefab("Icon", null, typeof(SpriteRenderer));
        Prefab("Wall", go =>
        {
            var aim = Child(go, "aim");
            var ps = Child(go, "particle");
            for (int i = 0; i < 3; i++)
            {
                // The holes sit at local (-1, 0, 1), (0, 0, 0) and (1, 0, -1), each with a
                // matching fireN particle under particle.
                Child(aim, "hole" + i).transform.localPosition = new Vector3(i - 1, 0, 1 - i);
                Child(ps, "fire" + i).AddComponent<ParticleSystem>();
            }
        }, typeof(MeshCollider));
        Host.Prefab("particle.ab", "ttspark", typeof(ParticleSystem));
        string dir = Application.streamingAssetsPath + "/" + B + "/";
        // The atlas text names the sprites ball_2 and ball_3, one per line; ChangeBallIcon later
        // picks ball_3.
        File.WriteAllText(dir + "ball_3.spriteatlas", "ball_2\nball_3\n");
        File.WriteAllText(dir + "felt.mat", "");
    }

    // Handed again after building, so that children are assets too.
    static void Prefab(string name, System.Action<GameObject> build, params System.Type[] types)
    {
        var go = Host.Prefab(B, name, types);
        build?.Invoke(go);
        APP.ABResources.GetAssetBundle(B).AddAsset(name, go);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var c = new GameObject(name);
        c.transform.parent = parent.transform;
        return c;
    }

    /// <summary>
    /// The tag defaults to Obstacle, and face is passed as the yaw, the middle angle.
    /// </summary>
    static FightObstacle Obs(int id, string model, float x = 0, float z = 0, string tag = "Obstacle", float face = 0)
    {
        var o = new FightObstacle();
        o.Initialize(id, "TTable/" + model, x, 0, z, 0, face, 0, tag);
        return o;
    }

    static void N(Vector3 got, float x, float y, float z) => Assert.True((got - new Vector3(x, y, z)).magnitude < 1e-3f, $"got {got}");

    /// <summary>
    /// Looks only at lines logged after the index from.
    /// </summary>
    static bool Logged(int from, string msg) => Host.Log.Skip(from).Contains(msg);

    [Fact]
    public void ObstacleInitializeSettersAndDispose()
    {
        Setup();
        int from = Host.Log.Count;
        var obs = Obs(7, "Box", 1, 2, face: 90);
        var go = obs.GetGameObject();
        // The object name is the model name followed by the id in parentheses; a log line about a
        // missing layer is expected.
        Assert.True(go.name == "Box(7)" && go.tag == "Obstacle" && Logged(from, "Layer中不存在,请手动添加LayerName"));
        N(obs.GetPosition(), 1, 0, 2);
        Assert.Equal(90f, go.transform.eulerAngles.y, 2);
        // A Box tagged Obstacle gets no TriggerEvent, while the trigger pin tagged Ball in
        // CollisionsReachLua has one.
        Assert.Null(go.GetComponentInChildren<TriggerEvent>());
        // The effect list is a separate root object named after the obstacle; one frame after
        // SetPosition it has moved to the new position.
        var fx = GameObject.Find("Box(7)_effect_list");
        obs.SetPosition(3, 0, 4);
        Host.Frames(1);
        N(fx.transform.position, 3, 0, 4);
        obs.SetEulerAngles(90, 0, 0);
        // GetAngleWithWorld is about 90 when pitched 90 and about 0 for a pure yaw.
        float tilt = obs.GetAngleWithWorld();
        obs.SetEulerAngles(0, 45, 0);
        Assert.True(Mathf.Abs(tilt - 90) < 0.1f && obs.GetAngleWithWorld() < 0.1f);
        obs.SetScale(2, 2, 2);
        N(go.transform.localScale, 2, 2, 2);
        obs.GetRigidbody().velocity = Vector3.one;
        obs.ClearSpeed();
        N(obs.GetRigidbody().velocity, 0, 0, 0);
        obs.PlayAnimation("Fall");
        Assert.True(go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Fall"));
        obs.SetTrigger(true);
        Assert.True(go.GetComponent<BoxCollider>().isTrigger);
        obs.Dispose();
        // Dispose destroys the object and its effect list and leaves no update handler that
        // targets the obstacle.
        Assert.True(go == null && fx == null);
        Assert.DoesNotContain((GameLoop.onUpdate?.GetInvocationList() ?? new System.Delegate[0]), d => d.Target == obs);

        var own = new GameObject("own");
        var child = Child(own, "c");
        var adopted = new FightObstacle();
        // Adopts an existing object and sets its tag and its layer, 5, Unity's built-in UI layer,
        // on the object and its child.
        adopted.InitializeCustom(own, 8, "UI");
        Assert.True(adopted.GetGameObject() == own && adopted.GetId() == 8 && own.tag == "UI" && own.layer == 5 && child.layer == 5);
        adopted.Dispose();
        // Disposing also destroys the adopted object.
        Assert.True(own == null);
    }

    [Fact]
    public void TableHolesAndParticles()
    {
        Setup();
        var wall = Obs(2, "Wall", 0, 0, "Wall");
        wall.SetPosition(0, 1, 0);
        Assert.Equal(3, wall.GetDeskHoleCount());
        // Hole positions are world positions: the local offsets plus the wall's (0, 1, 0).
        var holes = wall.GetAllHolePos();
        N(holes[0], -1, 1, 1);
        N(holes[2], 1, 1, -1);
        var ps = wall.GetGameObject().transform.Find("particle");
        // Every particle child starts hidden.
        Assert.All(Enumerable.Range(0, 3), i => Assert.False(ps.GetChild(i).gameObject.activeSelf));
        // Shows and plays only the particle whose name is the prefix plus the index, here fire1.
        wall.ShowDeskParticle(1, "fire");
        var fire1 = ps.Find("fire1").gameObject;
        Assert.True(fire1.activeSelf && fire1.GetComponent<ParticleSystem>().isPlaying);
        Assert.False(ps.Find("fire0").gameObject.activeSelf);
        wall.HideDeskParticle(1, "fire");
        Assert.False(fire1.activeSelf);
        wall.SetTrigger(true);
        var mesh = wall.GetGameObject().GetComponent<MeshCollider>();
        // Making a mesh collider a trigger also makes it convex, as Unity needs for mesh triggers.
        Assert.True(mesh.convex && mesh.isTrigger);
        var box = Obs(3, "Box");
        // A model without holes reports a count of 0 and null positions.
        Assert.True(box.GetDeskHoleCount() == 0 && box.GetAllHolePos() == null);
        wall.Dispose(); box.Dispose();
    }

    [Fact]
    public void ObjectBallRollsReboundsExchangesAndPockets()
    {
        Setup();
        int from = Host.Log.Count;
        var a = Obs(11, "Ball", 0, 0, "Ball");
        var b = Obs(12, "Ball", -1, 0, "Ball");
        Host.Frames(1);
        GameObject ga = a.GetGameObject(), gb = b.GetGameObject();
        NumBall na = ga.GetComponent<NumBall>(), nb = gb.GetComponent<NumBall>();
        // After one frame the NumBall is linked to its obstacle and its Lua id.
        Assert.True(na.fightObs == a && na._luaId == 11 && a.GetBallNum() == 3);
        Assert.Null(ga.GetComponent<TriggerEvent>());
        a.SetBallProperty(0.1f, 0.5f, 0.2f, 0.05f);
        b.SetBallProperty(0.1f, 0.5f, 0.2f, 0.05f);
        // as the cue ball gives it
        na.AddForceToBall(new Vector3(2, 0, 0), 99);
        // After the applied force and a zero force, the speed reads 1.8 one frame later.
        na.AddForceToBall(Vector3.zero, 99);
        Host.Frames(1);
        Assert.Equal(1.8f, na.speed, 3);
        Assert.True(a.GetPosition().x > 0 && !a.IsStop());
        var cushion = new GameObject("cushion") { tag = "Wall" }.AddComponent<BoxCollider>();
        // A cushion hit scales the speed from 1.8 to 1.44, a factor of 0.8, and reverses the x
        // velocity.
        ga.SendMessage("OnCollisionEnter", new Collision(cushion, new ContactPoint(a.GetPosition(), Vector3.left)));
        Assert.True(Mathf.Abs(na.speed - 1.44f) < 1e-3f && na.ballRgb.velocity.x < 0);
        // Both sides of a ball-to-ball hit are delivered; a stops and b takes -0.72 along x, half
        // of a's 1.44.
        ga.SendMessage("OnCollisionEnter", new Collision(nb.ballCollider));
        gb.SendMessage("OnCollisionEnter", new Collision(na.ballCollider));
        Assert.Equal(0f, na.speed, 3);
        N(nb.ballRgb.velocity, -0.72f, 0, 0);
        Host.Frames(60);
        Assert.True(a.IsStop() && b.IsStop());
        float bx = b.GetPosition().x;
        // b ends up past its starting x of -1.
        Assert.True(bx < -1.05f);

        var hole = new GameObject("hole5") { tag = "Hole" };
        hole.transform.position = new Vector3(bx, 0, 0.5f);
        var hc = hole.AddComponent<SphereCollider>();
        // GotoGoal with a hole near b: after three frames the rigidbody velocity is zero, and
        // after 30 frames the ball has moved past z 0.5 with its x unchanged.
        b.SetBallProperty(0.4f, 0.5f, 0.2f, 0.05f);
        b.GotoGoal(0.1f);
        Host.Frames(3);
        N(nb.ballRgb.velocity, 0, 0, 0);
        Host.Frames(30);
        // Reaches the pocket centre whatever the move damping.
        Assert.True(b.GetPosition().z > 0.5f && Mathf.Abs(b.GetPosition().x - bx) < 1e-3f);
        // Entering the hole's trigger logs the ball number and the hole name, hides the ball and
        // stops it.
        gb.SendMessage("OnTriggerEnter", hc);
        Assert.True(Logged(from, "callback_goal_event_message ball 3 goal hole5") && !gb.activeSelf && b.IsStop());
        Object.Destroy(hole); Object.Destroy(cushion.gameObject); a.Dispose(); b.Dispose();
    }

    [Fact]
    public void BallEffectsIconAndMaterial()
    {
        Setup();
        int from = Host.Log.Count;
        var ball = Obs(13, "Ball", 2, 1, "Ball");
        var fx = GameObject.Find("Ball(13)_effect_list").transform;
        ball.PlayParticle("ttspark");
        Assert.True(fx.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        // Playing the same particle again reuses it, so the list keeps one child; AddEffectBall
        // adds a second one.
        ball.PlayParticle("ttspark");
        Assert.Equal(1, fx.childCount);
        ball.AddEffectBall("ttspark");
        Assert.Equal(2, fx.childCount);
        // An unknown effect name only logs a message.
        ball.AddEffectBall("nothing");
        Assert.True(Logged(from, "taril prefabs is null"));
        var icon = ball.CreateBallIcon("TTable/Icon");
        Assert.Equal("Icon(13)", icon.name);
        // The icon is named after the model and id and is placed at the ball's x and z, at y 5.
        N(icon.transform.position, 2, 5, 1);
        // The new sprite comes from the atlas file written in Setup.
        ball.ChangeBallIcon(icon, "TTable/ball_3");
        Assert.Equal("ball_3", icon.GetComponent<SpriteRenderer>().sprite.name);
        ball.ChangeBallMaterial("TTable/felt");
        Assert.Equal("felt", ball.GetGameObject().GetComponent<MeshRenderer>().material.name);
        Object.Destroy(icon); ball.Dispose();
    }

    [Fact]
    public void CollisionsReachLua()
    {
        Setup();
        int from = Host.Log.Count;
        var bowl = new GameObject("bowl") { tag = "Bowling" };
        var bc = bowl.AddComponent<SphereCollider>();
        bowl.AddComponent<CollisionEvent>().id = 5;
        var pinT = Obs(22, "PinT", tag: "Ball"); // a trigger collider reports trigger enter and stay
        var tg = pinT.GetGameObject();
        var te = tg.GetComponent<TriggerEvent>();
        tg.SendMessage("OnTriggerEnter", bc);
        Assert.True(Logged(from, "callback_bowling_obstacle_collision 5 22"));
        int stays = 0;
        // The stay callback is replaced to count calls. A second stay right away is not counted;
        // one after six frames is.
        te.onStayAction = _ => stays++;
        tg.SendMessage("OnTriggerStay", bc);
        tg.SendMessage("OnTriggerStay", bc);
        Assert.Equal(1, stays);
        Host.Frames(6);
        tg.SendMessage("OnTriggerStay", bc);
        Assert.Equal(2, stays);

        var pin = Obs(21, "Pin", tag: "Ball"); // a solid collider reports collisions
        var pg = pin.GetGameObject();
        pg.SendMessage("OnCollisionEnter", new Collision(bc, new ContactPoint(Vector3.zero, Vector3.up)));
        Assert.True(Logged(from, "callback_bowling_obstacle_collision 5 21"));
        var ground = new GameObject("ground") { tag = "Ground" }.AddComponent<BoxCollider>();
        pg.SendMessage("OnCollisionEnter", new Collision(ground));
        Assert.False(Logged(from, "callback_bowling_obstacle_collision 0 21"));
        // A ground hit is reported only after SetCanCollision(true), with 0 as the first id
        // because the ground has no CollisionEvent.
        pin.SetCanCollision(true);
        pg.SendMessage("OnCollisionEnter", new Collision(ground));
        Assert.True(Logged(from, "callback_bowling_obstacle_collision 0 21"));
        Object.Destroy(bowl); Object.Destroy(ground.gameObject); pin.Dispose(); pinT.Dispose();
    }

    [Fact]
    public void ColliderRectFromBox()
    {
        Setup();
        var box = Obs(31, "Box", 1, 2, face: 90);
        var r = box.GetColliderRect();
        // The 2 by 4 box at (1, 0, 2), turned 90, covers x from -1 to 3 and z from 1 to 3; y is
        // -0.5, the collider's bottom. Corners 0 and 1 have x 3, and even corners have z 1.
        for (int i = 0; i < 4; i++) N(r[i], i < 2 ? 3 : -1, -0.5f, i % 2 == 0 ? 1 : 3);
        box.GetGameObject().GetComponent<BoxCollider>().center = new Vector3(0.5f, 0, 0);
        box.SetScale(1.5f, 1, 0.5f);
        N(box.GetColliderRect()[0], 2, -0.5f, -0.25f); // center and size turned and scaled
        var pin = Obs(32, "Pin");
        // Without a BoxCollider every corner is zero.
        Assert.All(pin.GetColliderRect(), v => N(v, 0, 0, 0));
        box.Dispose(); pin.Dispose();
    }

    [Fact]
    public void PropJumpsHomesAndPools()
    {
        Setup();
        var p = new FightProp();
        // Initialize takes the path and the position; SetId then renames the object to Box(3).
        p.Initialize("TTable/Box", 1, 0, 0);
        p.SetId(3);
        var go = p.GetGameObject();
        p.SetEulerAngles(0, 90, 0);
        p.SetScale(2, 2, 2);
        Assert.True(go.name == "Box(3)" && Mathf.Abs(go.transform.eulerAngles.y - 90) < 0.01f);
        N(go.transform.localScale, 2, 2, 2);
        p.PlayAnimation("Spin");
        Assert.True(go.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Spin"));
        // DoJump is relative: from x 1 it lands at x 3.
        p.DoJump(2, 0, 0, 0.2f);
        Host.Frames(15);
        N(p.GetPosition(), 3, 0, 0);

        var target = new GameObject("target");
        target.transform.position = new Vector3(3, 0, 6);
        p.MoveToTarget(target, 0.5f, 0, 0, 0.1f);
        // Each frame also calls p.Update directly, which drives the flight: the prop still has not
        // moved after three frames and ends at the target shifted 0.5 along x.
        void Fly(int n) { for (int i = 0; i < n; i++) { Host.Frames(1); p.Update(); } }
        Fly(3);
        N(p.GetPosition(), 3, 0, 0);
        Fly(25);
        N(p.GetPosition(), 3.5f, 0, 6);

        // A jump and a flight are started, and Dispose follows two frames later.
        p.DoJump(0, 0, -4, 0.2f);
        Host.Frames(2);
        p.MoveToTarget(target, 0, 0, 0, 0.1f);
        p.Dispose();
        // After Dispose the prop does not move, is free and is inactive.
        Vector3 at = p.GetPosition();
        Fly(10);
        Assert.True(at == p.GetPosition() && p.CheckIsFree() && !p.IsAvtive());
        // ReInit places the prop at (0, 0, 1) and makes it active again, and the flight requested
        // before Dispose does not resume.
        p.ReInit(0, 0, 1);
        Fly(10); // the flight asked before Dispose is gone
        Assert.True(!p.CheckIsFree() && p.IsAvtive() && p.GetPosition() == new Vector3(0, 0, 1));
        p.SetActive(false);
        Assert.False(p.IsAvtive());
        Object.Destroy(go); Object.Destroy(target);
    }
}
