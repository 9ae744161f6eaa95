/*
 * Tests the game's UI, package, loader, aiming, tween and physics helpers by building small scenes
 * and package files on disk, driving frames through Host and checking the resulting positions,
 * objects and logs. The static helpers write package description files under streaming assets,
 * make tagged GameObjects and assert vectors within a 0.01 tolerance. Tests share the singletons,
 * GRoot.inst and whatever camera Rig makes Camera.main, so each test restores GRoot, hides panels,
 * removes packages and destroys its objects before it ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using FairyGUI;
using UnityEngine;
using Xunit;

public class UITests
{
    static UIManager UI => UIManager.GetInstance();
    static UIPackageManager PM => UIPackageManager.GetInstance();
    /// <summary>
    /// Streaming assets root with a trailing slash, so callers can append bundle folder names
    /// directly.
    /// </summary>
    static string SA => Application.streamingAssetsPath + "/";
    static void Put(string path, string text = "") { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text); }
    /// <summary>
    /// Package description: the package name on one line, then one component of the same name whose
    /// children title, img and model have the listed FairyGUI types.
    /// </summary>
    static string Desc(string t) => t + "\n" + t + " title:GTextField img:GLoader model:GLoader3D";
    /// <summary>
    /// Pkg("TuiA") writes tuia_fui.ab/tuia_fui.bytes and, when res is true, an empty tuia.ab folder
    /// for the package's resource bundle; the names are lowercased.
    /// </summary>
    static void Pkg(string t, bool res = true) { string l = SA + t.ToLower(); Put(l + "_fui.ab/" + t.ToLower() + "_fui.bytes", Desc(t)); if (res) Directory.CreateDirectory(l + ".ab"); }
    /// <summary>
    /// Each object's tag equals its name, so "MainCamera" becomes Camera.main and Box tags like
    /// "Ground" and "Ring" are what the picking helpers see.
    /// </summary>
    static GameObject Go(string name, params System.Type[] cs) { var g = new GameObject(name) { tag = name }; foreach (var c in cs) g.AddComponent(c); return g; }
    static GameObject At(GameObject g, Vector3 pos) { g.transform.position = pos; return g; }
    // Main camera 10 above the table, looking down (screen up = +z).
    static GameObject Rig() { var r = At(Go("TuiRig"), V(0, 10)); r.transform.rotation = Quaternion.Euler(90, 0, 0); Go("MainCamera", typeof(Camera)).transform.SetParent(r.transform, false); return r; }
    static GameObject Box(string tag, Vector3 pos, Vector3 size) { var g = At(Go(tag, typeof(BoxCollider)), pos); g.transform.localScale = size; return g; }
    static void Kill(params Object[] os) { foreach (var o in os) Object.Destroy(o); }
    static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 0.01f, $"{e} {a}");
    /// <summary>
    /// Relies on Unity's Quaternion equality, which already allows a tiny tolerance.
    /// </summary>
    static void Rot(Vector3 e, Transform t) => Assert.True(Quaternion.Euler(e) == t.rotation);
    /// <summary>
    /// Two arguments fill x and y, not x and z, so V(0, 10) is ten units up.
    /// </summary>
    static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);
    static List<Vector3> L(params Vector3[] v) => v.ToList();

    [Fact]
    public void Coordinates()
    {
        // GRoot.inst is shared by every test, so its offset and scale are reset in the finally
        // block.
        GRoot r = GRoot.inst; var rig = Rig();
        r.x = 10; r.scaleX = r.scaleY = 2;
        try
        {
            // With root x 10 and scale 2, global (30, 10) maps to local ((30 - 10) / 2, 10 / 2) =
            // (10, 5).
            Near(V(10, 5), UI.GlobalToLocal(30, 10)); Near(V(30, 10), UI.LocalToGlobal(10, 5));
            Near(V(7, 8), UI.LocalToRoot(7, 8)); Near(V(7, 8), UI.RootToLocal(7, 8));
            // The screen y 352.94 lies above the 540 centre for a point at +z, so it is measured
            // from the top edge; WorldToGRootLocal then gives ((1053.53 - 10) / 2, 352.94 / 2).
            Near(V(1053.53f, 352.94f), UI.WorldToScreenPos(1, 0, 2)); Near(V(521.77f, 176.47f), UI.WorldToGRootLocal(1, 0, 2));
            // FUIPosToScreenPos flips y against the 1080 screen height: 1080 - 100 = 980.
            Near(V(100, 980), UI.FUIPosToScreenPos(100, 100)); Near(V(0, 10), UI.GRootLocalToWorld(100, 100));
            Assert.Equal((1920, 1080), (UI.ScreenWidth(), UI.ScreenHeight()));
        }
        finally { r.x = 0; r.scaleX = r.scaleY = 1; Kill(rig); }
    }

    [Fact]
    public void PickingOnTable()
    {
        // Ground's top face is at y = 0 and the unit Ring box spans y 0 to 1 at the origin, right
        // under the screen centre.
        var objs = new[] { Rig(), Box("Ground", V(0, -0.5f), V(10, 1, 10)), Box("Ring", V(0, 0.5f), Vector3.one) };
        Vector2 c = V(960, 540), miss = Vector2.zero, p = Camera.main.WorldToScreenPoint(V(3, 0, 2));
        // The centre ray hits the Ring at x = z = 0, so from (-3, 4) on the table the aim is (3,
        // -4) / 5 = (0.6, -0.8); a ray that hits nothing gives zero.
        Near(V(0.6f, -0.8f), UI.AimAt(V(-3, 5, 4), c)); Near(Vector3.zero, UI.AimAt(Vector3.zero, miss));
        // Only a hit on the Ring scores 100; a Ground hit and a miss both give 0.
        Assert.Equal((100, 0, 0), (UI.DetectionWriteBall(c), UI.DetectionWriteBall(p), UI.DetectionWriteBall(miss)));
        Near(V(3, 0.1f, 2), UI.TouchWorldPosToDesk(p));
        // (-1, -1, -1) marks a touch that did not land on Ground, whether it hit the Ring or
        // nothing.
        Near(V(-1, -1, -1), UI.TouchWorldPosToDesk(c)); Near(V(-1, -1, -1), UI.TouchWorldPosToDesk(miss));
        Kill(objs);
    }

    [Fact]
    public void VectorHelpers()
    {
        Near(V(0.6f, 0.8f), UI.Vector2Normalized(V(3, 4)));
        Assert.Equal((90f, 5f, -90f, 13f), (UI.V2SignedAngle(1, 0, 0, 1), UI.V2Magnitude(V(-3, 4)), UI.ArmAimEnger(V(0, -2)), UI.ToVector3Dis(3, 4, 12)));
        Near(V(4, 5), UI.LimitingMove(5, 1, 1, 7, 9)); Near(V(2, 2), UI.LimitingMove(5, 1, 1, 2, 2));
        // Turns (1, 0) by 90 degrees clockwise to (0, -1).
        Near(V(0, -1), UI.ArmaimTrimming(V(1, 0), 90));
    }

    [Fact]
    public void AiAim()
    {
        var cue = Go("TuiCue", typeof(SphereCollider), typeof(Rigidbody));
        var obj = At(Go("TuiObj", typeof(SphereCollider)), V(0, 0, 3));
        // Cue at the origin, object ball at (0, 0, 3); ghost is the cue-ball target one unit back
        // from the ball along the ball-to-pocket line (0.5, 0, 3).
        Vector3 side = V(6, 0, 3), line = V(0.5f, 0, 6), ghost = V(0, 0, 3) - V(0.5f, 0, 3).normalized;
        var s = UI.AiAimOne(L(side), cue, obj, 10); // off line: straight
        Assert.False(s.isGoal); Near(V(0, 3), s.aimDir); Near(V(0, 0, 3), s.aimPos);
        s = UI.AiAimOne(L(side, line), cue, obj, 10);
        Assert.True(s.isGoal); Near(ghost, s.aimPos); Near(V(ghost.x, ghost.z), s.aimDir);
        // With a limit of 5 the same pocket no longer counts as a goal.
        Assert.False(UI.AiAimOne(L(line), cue, obj, 5).isGoal);
        s = UI.AiAimOne(L(V(2, 0, 3), line), cue, obj, 10); // the nearer straight aim wins: no goal
        Assert.False(s.isGoal); Near(V(0, 0, 3), s.aimPos);
        // The pocket nearest the ball wins, here (0, 0, 5) at distance 2; an empty list gives
        // zero.
        Near(V(0, 0, 5), UI.GetNearPos(obj, L(side, line, V(0, 0, 5)))); Near(Vector3.zero, UI.GetNearPos(obj, L()));
        Kill(cue, obj);
    }

    [Fact]
    public void Panels()
    {
        const string P = "TuiPanel";
        Pkg(P); PM.AddPackage(P);
        var ui = UI.CreateUIToPanel(P);
        Assert.Same(GRoot.inst, ui.parent); Assert.IsType<GTextField>(ui.GetChild("title"));
        // The panel fills the 1920 x 1080 screen and its GameObject, named after the package, is
        // on layer 5.
        Assert.Equal((1920f, 1080f, 5), (ui.width, ui.height, GameObject.Find(P).layer));
        // Passing false only hides the panel, so the next create returns the same object and shows
        // it again.
        UI.HidePanel(P, false); Assert.False(ui.visible);
        Assert.Same(ui, UI.CreateUIToPanel(P)); Assert.True(ui.visible);
        // Passing true disposes the panel and its GameObject, so the next create builds a new one.
        UI.HidePanel(P, true);
        Assert.True(ui.parent == null && GameObject.Find(P) == null);
        Assert.NotSame(ui, UI.CreateUIToPanel(P));
        UI.HidePanel(P, true); PM.RemovePackage(P);
    }

    [Fact]
    public void PackageSources()
    {
        var names = "TuiA TuiB TuiC TuiD TuiE".Split(' ');
        // TuiA gets a resource bundle folder; TuiB and TuiC do not.
        Pkg("TuiA"); Pkg("TuiB", false); Pkg("TuiC", false);
        // TuiD is loaded from the Resources path and TuiE, in editor mode, from the Assets/Bundles
        // folder.
        Put("Assets/Resources/FairyGUI/TuiD_fui.bytes", Desc("TuiD")); Put("Assets/Bundles/FUI/TuiE_fui.bytes", Desc("TuiE"));
        // Covers the plain, null-second-argument, async and Resources ("res") ways of adding a
        // package.
        PM.AddPackage("TuiA"); PM.AddPackage("TuiB", null); PM.AddPackageAsync("TuiC").Wait(); PM.AddPackage("TuiD", "res");
        PM.AddPackage("TuiA", "res"); // added once: no reload from Resources
        Define.IsEditorMode = true;
        try { PM.AddPackage("TuiE"); } finally { Define.IsEditorMode = false; }
        // Each package was loaded from its own source, so each can create its component by name.
        foreach (var n in names) Assert.Equal(n, UIPackage.CreateObject(n, n).name);
        Assert.NotNull(APP.ABResources.GetAssetBundle("tuia.ab"));
        foreach (var n in names) PM.RemovePackage(n);
        Assert.All(names, n => Assert.Null(UIPackage.GetByName(n)));
        // Removing a package also unloads both its description bundle and its resource bundle.
        Assert.Null(APP.ABResources.GetAssetBundle("tuia_fui.ab") ?? APP.ABResources.GetAssetBundle("tuia.ab"));
        Pkg("TuiF"); PM.AddPackage("tuif"); PM.RemovePackage("tuif"); PM.AddPackage("tuif"); // type is not the package name
        Assert.NotNull(UIPackage.GetByName("TuiF")); PM.RemovePackage("tuif");
    }

    [Fact]
    public void LoadersAndBallRender()
    {
        Host.Boot(); // sets the loader extensions
        Pkg("TuiLoad"); Put(SA + "tuiart.ab/ball.png"); Put(SA + "tuimodel.ab/Ball.prefab", "Animator"); PM.AddPackage("TuiLoad");
        // After Host.Boot, the package's GLoader and GLoader3D children are created as the
        // loader-from-bundle types.
        var ui = UI.CreateUIToPanel("TuiLoad"); var img = Assert.IsType<LoaderFromAB>(ui.GetChild("img")); var model = Assert.IsType<LoaderFromAB3D>(ui.GetChild("model"));
        // "TuiArt/ball" resolves to asset ball in the lowercased bundle folder tuiart.ab.
        img.url = "TuiArt/ball";
        Assert.Equal("ball", Assert.IsType<Texture2D>(img.texture.nativeTexture).name);
        model.url = "TuiModel/Ball"; var m = model.wrapTarget.GetComponent<Animator>();
        var graph = new GGraph { width = 64, height = 32 };
        // The graph gets a render texture of its own size, drawn from a stage object whose
        // Background_img quad shows the loader's texture.
        UI.RenderBowlingTexture(graph, img); var stage = GameObject.Find("RenderBowlingImage");
        Assert.Equal((64, 32), (graph.texture.width, graph.texture.height));
        Assert.Same(img.texture.nativeTexture, stage.transform.Find("Background_img").GetComponent<MeshRenderer>().material.mainTexture);
        var old = graph.texture.nativeTexture; UI.RenderBowlingTexture(graph, img); // releases the old stage
        Assert.True(stage == null && old == null); Kill(GameObject.Find("RenderBowlingImage"));
        // An asset missing from the bundle leaves the loader without a texture.
        img.url = "TuiArt/none"; Assert.Null(img.texture);
        img.url = "TuiArt/ball"; img.url = "ui://TuiLoad/x"; model.url = "";
        Assert.True(img.texture == null && m == null);
        UI.HidePanel("TuiLoad", true); PM.RemovePackage("TuiLoad");
    }

    [Fact]
    public void ModelsInUIObjects()
    {
        Put(SA + "tuimodel.ab/Ball.prefab", "Animator");
        GameObject holder = Go("TuiHolder"), node = At(Go("node"), V(5, 0)), bare = At(Go("TuiBare"), V(0, 3));
        node.transform.SetParent(holder.transform);
        holder.AddComponent<ReferenceCollector>().data.Add(new ReferenceCollectorData { key = "node", gameObject = node });
        // bare has no ReferenceCollector, so the model cannot find "node" and lands at the scene
        // root at the origin.
        UI.CreateModelToUIObject(bare, "TuiModel/Ball", "node"); // no collector: at the scene root
        var loose = GameObject.Find("Ball(Clone)");
        UI.CreateModelToUIObject(holder, "TuiModel/Ball", "node");
        // An asset that is not in the bundle adds nothing, so node keeps a single child.
        UI.CreateModelToUIObject(holder, "TuiModel/None", "node");
        var m = Assert.Single(node.transform.Cast<Transform>()).gameObject;
        Assert.True(loose.transform.parent == null && loose.transform.position == Vector3.zero && m.transform.position == V(5, 0));
        // The two scale calls multiply: (2, 2, 2) then (2, 1, 3) leaves a local scale of (4, 2,
        // 6).
        UI.SetFUI3DObjectPosition(m, 1, 2, 3); UI.SetFUI3DObjectRotation(m, 0, 90, 0); UI.SetFUI3DObjectScale(m, 2, 2, 2); UI.SetFUI3DObjectScale(m, 2, 1, 3);
        Near(V(1, 2, 3), m.transform.localPosition); Rot(V(0, 90, 0), m.transform); Near(V(4, 2, 6), m.transform.localScale);
        var anim = m.GetComponent<Animator>(); UI.PlayUI3DObjectAnim(m, "run"); Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("run"));
        UI.PlayUI3DObjectAnim(m, "jump", 0.5f); Assert.Equal(0.5f, anim.GetCurrentAnimatorStateInfo(0).normalizedTime);
        // Destroys the models under the node but keeps the node itself.
        UI.RemoveModelFromUIObject(holder, "node");
        Assert.True(node.transform.childCount == 0 && node != null && m == null);
        Kill(loose); UI.CreateModelToUIObject(holder, "TuiModel/Ball", "none"); // missing node: at the scene root
        loose = GameObject.Find("Ball(Clone)"); Assert.True(loose.transform.parent == null);
        UI.RemoveModelFromUIObject(holder, "none"); Assert.True(loose != null && node != null); // missing node: removes nothing
        Kill(holder, bare, loose);
    }

    [Fact]
    public void Tweens()
    {
        Host.Boot();
        APP.LuaState.DoString("function tui_done() print('tui_done') end");
        GameObject rig = Rig(), go = Go("TuiTween");
        int n = Host.Log.Count;
        // Counts "tui_done" callback lines logged since n, so earlier log entries do not count.
        int Done() => Host.Log.Skip(n).Count(l => l == "tui_done");
        UI.TweenToPosition(go, 5, 0.2f);
        UI.TweenDORotate(go, 0, 90, 0, 0.2f, (int)Ease.Linear, "tui_done");
        UI.TweenCameraDOPosition(V(1, 2, 3), V(0, 45, 0), 0.2f, "tui_done");
        // The value tween does not start by itself: TweenValue stays 0 until t.Play().
        var t = UI.TweenDOValue(10, 0.2f);
        var eases = new[] { (Ease.InElastic, -1.40625f), (Ease.OutBack, 97.8928f), (Ease.InOutBounce, 45f) }.Select(e => (e, Go("TuiEase"))).ToArray();
        foreach (var ((ease, _), g) in eases) UI.TweenDORotate(g, 0, 90, 0, 0.2f, (int)ease);
        // Five frames of 0.02 s are half of the 0.2 s tweens, so no callback has run yet and each
        // eased rotation sits at its midpoint value.
        Host.Frames(5); Assert.Equal(0, Done());
        foreach (var ((_, y), g) in eases) { Rot(V(0, y, 0), g.transform); Kill(g); } // halfway
        Host.Frames(10);
        Near(V(0, 0, 5), go.transform.localPosition); Rot(V(0, 90, 0), go.transform);
        Near(V(1, 2, 3), rig.transform.position); Rot(V(0, 45, 0), rig.transform);
        // Only the rotate and camera tweens named a callback, so two calls are logged;
        // TweenToPosition has none.
        Assert.Equal((2, 0f), (Done(), UI.TweenValue));
        t.Play(); Host.Frames(15);
        // TweenValue reaches the target 10 once the played tween has finished.
        Assert.Equal(10, UI.TweenValue, 3);
        APP.LuaState.DoString("function tui_err() error('tui_err') end");
        UI.TweenDORotate(rig, 0, 0, 0, 0.02f, (int)Ease.Linear, "tui_err");
        UI.TweenDORotate(go, 0, 0, 0, 0.02f, (int)Ease.Linear); // no callback name
        UI.TweenCameraDOPosition(Vector3.zero, Vector3.zero, 0.02f); // nor here
        Host.Frames(3); Rot(Vector3.zero, go.transform); Near(Vector3.zero, rig.transform.position); Assert.Equal(2, Done());
        Assert.Equal(0, rig.transform.DOKill()); // the failed tween is ended, its error logged
        // The Lua error appears once as a LuaException, and the tweens without a callback name log
        // no exception.
        Assert.Equal(new[] { "LuaException" }, Host.Log.Skip(n).Where(l => l.Contains("Exception")).Select(l => l.Split(':')[0]));
        t.Kill(); Kill(rig, go);
    }

    [Fact]
    public void GListFpsBody()
    {
        var gui = Host.Boot().GetComponent<DebugGUI>();
        // showFps is private, so reflection reads it to check the show and hide calls.
        var on = typeof(DebugGUI).GetField("showFps", BindingFlags.NonPublic | BindingFlags.Instance);
        UI.ShowFps(); Assert.True((bool)on.GetValue(gui));
        UI.HideFps(); Assert.False((bool)on.GetValue(gui));
        var list = new GList { layout = ListLayoutType.SingleRow, columnGap = 10, lineGap = 30 };
        // An empty list gives -1.
        Assert.Equal(-1, UI.GetFirstChildInGList(list));
        list.AddChild(new GObject { width = 90, height = 50 });
        // The expected indices match the scroll position over item size plus gap, rounded up: 250
        // / (90 + 10) gives 3, and vertically 400 / (50 + 30) gives 5.
        list.scrollPane.posX = 250; Assert.Equal(3, UI.GetFirstChildInGList(list));
        list.scrollPane.posY = 400; list.layout = ListLayoutType.SingleColumn; Assert.Equal(5, UI.GetFirstChildInGList(list)); // vertical
        GameObject body = Go("TuiBody", typeof(Rigidbody)), bare = Go("TuiBare");
        UI.RigidbodyAddForce(body, 50, 0, 0); // 50 * 0.02 s
        // A force of 50 over one 0.02 s physics step gives speed 1 on the default mass of 1; an
        // object without a Rigidbody reports -1.
        Assert.Equal((1f, -1f), (UI.GetVelocityMagnitude(body), UI.GetVelocityMagnitude(bare)));
        Kill(body, bare);
    }

    [Fact]
    public void AssetManagerCache()
    {
        var am = AssetManager.GetInstance(); GameObject a = Go("TuiA"), b = Go("TuiB");
        // A second prefab under the same key replaces the first.
        am.AddPrefab("tui", a); am.AddPrefab("tui", b);
        Assert.Same(b, am.GetPrefab("tui")); Assert.Null(am.GetPrefab("tui_none"));
        Kill(a, b);
    }

    [Fact]
    public void QiuTestImpulse()
    {
        var q = Go("TuiQiu", typeof(Rigidbody), typeof(QiuTest)).GetComponent<QiuTest>();
        var rb = q.rigidbody = q.GetComponent<Rigidbody>();
        // The first frame runs the component before any input, and the press on the next frame
        // applies the impulse.
        Host.Frames(1); Input.SetMouseButton(0, true); Host.Frames(1);
        Vector3 v = rb.velocity;
        // The impulse is flat on the table (y = 0), points into non-negative x and z, and has a
        // speed between about 10 and 19.
        Assert.InRange(v.magnitude, 9.99f, 19.01f); Assert.True(v.y == 0 && v.x >= 0 && v.z >= 0);
        Host.Frames(3); Assert.Equal(v, rb.velocity); // held: no second impulse
        Input.SetMouseButton(0, false); Host.Frames(1);
        // Releasing and pressing again applies a new impulse, which changes the velocity.
        Input.SetMouseButton(0, true); Host.Frames(1);
        Assert.NotEqual(v, rb.velocity);
        Input.SetMouseButton(0, false); Host.Frames(1);
        Kill(q.gameObject);
    }
}
