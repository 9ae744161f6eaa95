/*
 * Tests the game's Lua binding layer from xUnit through the one shared state in APP.LuaState.
 * LuaRun.Call wraps a Lua snippet as a global vararg function, pushes C# arguments into it and
 * returns its first result, so a test can check both what Lua sees and the C# object Lua hands
 * back. The other tests drive EventManager, AState, GameInit and cjson, and compare what Lua
 * prints with Host.Log. They read the log length first, so only lines added by the test are
 * compared. LuaRun.Invoke runs GameInit's lifecycle methods through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using LuaInterface;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

static class LuaRun
{
    // Runs body as a Lua function with args in the game's state; returns its first result.
    public static T Call<T>(string body, params object[] args)
    {
        // Each call redefines the same global tstart_fn, so a call replaces the body of the one
        // before it; inside the body the arguments arrive as ... .
        APP.LuaState.DoString("function tstart_fn(...) " + body + " end");
        using (LuaFunction f = APP.LuaState.GetFunction("tstart_fn"))
        {
            // Arguments are pushed in order between BeginPCall and PCall, and the result is read
            // with CheckValue before EndPCall ends the call.
            f.BeginPCall();
            foreach (object a in args) f.Push(a);
            f.PCall();
            // Converts the first return value to T; for example Call<long>("return 1 + 1") yields
            // 2.
            T r = f.CheckValue<T>();
            f.EndPCall();
            return r;
        }
    }

    /// <summary>
    /// Finds a method declared on GameInit itself, public or not, so Unity message methods such as
    /// Start or OnApplicationQuit can be run directly; a call with no arguments passes null to
    /// MethodInfo.Invoke.
    /// </summary>
    public static void Invoke(GameInit g, string method, params object[] args) =>
        typeof(GameInit).GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
            .Invoke(g, args.Length == 0 ? null : args);
}

public class LuaTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Host.Boot runs before every test in this
    /// class.
    /// </summary>
    public LuaTests() => Host.Boot();

    [Fact]
    public void ServerDataDictFieldsAndErrors()
    {
        var h = new HostInfoConfig();
        var hv = new List<HostInfoConfig> { h };
        var ul = new List<int> { 7 };
        // The fractional values 1.9 and -1.5 must read back as the integers 1 and -1, truncated
        // toward zero. The three reference fields must come back as the same C# objects that were
        // passed in.
        var d = LuaRun.Call<ServerDataDict>(@"local h, hv, ul = ...
local d = ServerDataDict.New()
d.gate_ip, d.log_ip, d.res_ip, d.download_url = 'g', 'l', 'r', 'u'
d.is_house, d.ani_addiction, d.is_debug = 1.9, -1.5, 3
d.hot_update, d.hot_update_version, d.user_debug_list = h, hv, ul
assert(d.gate_ip .. d.log_ip .. d.res_ip .. d.download_url == 'glru')
assert(math.type(d.is_house) == 'integer' and d.is_house == 1 and d.ani_addiction == -1 and d.is_debug == 3)
assert(d.hot_update == h and d.hot_update_version == hv and d.user_debug_list == ul)
return d", h, hv, ul);
        Assert.Equal(("g", "l", "r", "u", 1, -1, 3), (d.gate_ip, d.log_ip, d.res_ip, d.download_url, d.is_house, d.ani_addiction, d.is_debug));
        Assert.True(d.hot_update == h && d.hot_update_version == hv && d.user_debug_list == ul);
        // Joins two error messages with '|': calling New with an argument, and reading an instance
        // field from the class table instead of from an instance.
        Assert.Equal("invalid arguments to ctor method: ServerDataDict.New|attempt to index gate_ip on a nil value",
            LuaRun.Call<string>("return select(2, pcall(ServerDataDict.New, 1)) .. '|' .. select(2, pcall(function() return ServerDataDict.gate_ip end))"));
    }

    [Fact]
    public void SingletonWrapsGiveTheSharedManagers()
    {
        // objs[i] is the C# instance passed in, in the same order as the names. Calling
        // GetInstance with colon syntax passes the class as an argument, so it must fail with the
        // overload error. New must create a separate object whose IsDisposed turns true on Dispose
        // and can be set back from Lua.
        LuaRun.Call<object>(@"local objs = {...}
for i, n in ipairs{'Singleton_ABResources', 'Singleton_AssetManager', 'Singleton_FightManager', 'Singleton_FightMusicManager'} do
  local S = _G[n]
  assert(S.GetInstance() == objs[i] and objs[i].IsDisposed == false, n)
  objs[i]:Init()
  local ok, e = pcall(function() return S:GetInstance() end)
  assert(not ok and e == ""no overload for method takes '1' arguments"", e)
  local o = S.New()
  o:Init() o:Dispose()
  assert(o.IsDisposed == true, n)
  o.IsDisposed = false
  assert(o.IsDisposed == false, n)
end", APP.ABResources, AssetManager.GetInstance(), FightManager.GetInstance(), FightMusicManager.GetInstance());
    }

    [Fact]
    public void EventManagerCallsLuaWithEachArgumentForm()
    {
        LuaState L = APP.LuaState;
        L.DoString("function t_ev(...) local t = {...} for i = 1, select('#', ...) do t[i] = tostring(t[i]) end print('ev ' .. table.concat(t, ',')) end function t_ev2() print('ev2') end");
        EventManager em = APP.EventManager;
        em.AddLuaFunc("t_ev", L.GetFunction("t_ev"));
        var go = new GameObject("g");
        int n = Host.Log.Count;
        // Covers eight argument shapes: none, a bool, one string, two strings, two ints, an int
        // and a string, one int, and a string with a GameObject. Lua prints each argument with
        // tostring, so the GameObject shows as its name and type.
        em.CallLuaFunc("t_ev"); em.CallLuaFunc("t_ev", true); em.CallLuaFunc("t_ev", "a"); em.CallLuaFunc("t_ev", "a", "b");
        em.CallLuaFunc("t_ev", 1, 2); em.CallLuaFunc("t_ev", 3, "x"); em.CallLuaFunc("t_ev", 4); em.CallLuaFunc("t_ev", "i", go);
        // Adding a second function under the same name replaces the first, since the next call
        // prints only ev2.
        em.AddLuaFunc("t_ev", L.GetFunction("t_ev2"));
        em.CallLuaFunc("t_ev");
        // An unregistered name logs the error line instead of throwing.
        em.CallLuaFunc("t_none", 5);
        Assert.Equal(new[] { "ev ", "ev true", "ev a", "ev a,b", "ev 1,2", "ev 3,x", "ev 4", "ev i,g (UnityEngine.GameObject)", "ev2",
            "CallLuaFunction错误:没有找到 t_none" }, Host.Log.Skip(n));
        Object.Destroy(go);
    }

    [Fact]
    public void AStateRunsLuaInItsHooks()
    {
        LuaState L = APP.LuaState;
        L.DoString("function t_name() return 'Aim' end function t_enter() print('enter') end function t_tick() print('tick') end function t_exit() print('exit') end");
        var a = new AState();
        // A null name function leaves the state named "None".
        a.SetStateName(null);
        Assert.Equal("None", a.StateName);
        a.SetStateName(L.GetFunction("t_name"));
        (a.onEnterFunc, a.onTickFunc, a.onExitFunc) = (L.GetFunction("t_enter"), L.GetFunction("t_tick"), L.GetFunction("t_exit"));
        int n = Host.Log.Count;
        // Each hook runs its Lua function once per call, in call order, and the name function's
        // result 'Aim' becomes the StateName.
        a.OnEnter(null); a.OnTick(); a.OnTick(); a.OnExit(null);
        Assert.Equal(new[] { "enter", "tick", "tick", "exit" }, Host.Log.Skip(n));
        Assert.Equal("Aim", a.StateName);
    }

    [Fact]
    public void GenActionJsonReturnsTheLuaActionFile()
    {
        var go = new GameObject("Gen");
        go.SetActive(false); // no Awake: the object gets only the state GenActionJson builds
        GameInit gen = go.AddComponent<GameInit>();
        // The JSON has "path", the Lua folder under PathHelper.DataPath, and "actions", the
        // constant values of EventNames in ordinal order.
        string json = gen.GenActionJson();
        new CustomLuaLoader(); // GenActionJson made a LuaResLoader the file loader; the game's comes back
        // Quits the component before destroying it; StartTests checks that this call clears a
        // GameInit's luaState.
        LuaRun.Invoke(gen, "OnApplicationQuit");
        Object.Destroy(go);
        using JsonDocument doc = JsonDocument.Parse(json);
        Assert.Equal(PathHelper.DataPath + "/Logic/Luas/", doc.RootElement.GetProperty("path").GetString());
        // Comparing with all EventNames constants in ordinal order requires each constant to
        // appear once, in that order.
        Assert.Equal(typeof(EventNames).GetFields().Select(f => (string)f.GetRawConstantValue()).OrderBy(s => s, StringComparer.Ordinal),
            doc.RootElement.GetProperty("actions").EnumerateArray().Select(e => e.GetString()));
    }

    [Fact]
    public void GameInitLifecycleCallsGameLoopAndLogsExceptions()
    {
        // Every static field of GameLoop is treated as a hook. Each is saved, replaced with a
        // handler that throws, and restored in finally, so later tests get the original delegates
        // back.
        FieldInfo[] fields = typeof(GameLoop).GetFields();
        object[] saved = fields.Select(f => f.GetValue(null)).ToArray();
        var hits = new List<string>();
        foreach (FieldInfo f in fields)
        {
            // The foreach variable f is a fresh variable on each pass, so each handler records its
            // own field name.
            Action hit = () => { hits.Add(f.Name); throw new InvalidOperationException("boom " + f.Name); };
            // Action fields get the handler directly; every other field is set to an Action<bool>
            // wrapper that ignores its flag, as pause and focus take one.
            f.SetValue(null, f.FieldType == typeof(Action) ? hit : new Action<bool>(_ => hit()));
        }
        var go = new GameObject("Life");
        go.SetActive(false);
        GameInit game = go.AddComponent<GameInit>();
        try
        {
            // Each method must reach its hook. The hook throws, so the test only carries on if
            // GameInit logs the exception; an escaping exception would make MethodInfo.Invoke
            // throw.
            foreach (string m in new[] { "Start", "OnEnable", "OnDisable", "LateUpdate", "FixedUpdate", "OnDestroy", "OnApplicationQuit" })
                LuaRun.Invoke(game, m);
            LuaRun.Invoke(game, "OnApplicationPause", false);
            LuaRun.Invoke(game, "OnApplicationFocus", true);
            // Update is not called through reflection; one frame of the booted game runs the
            // update hook instead.
            Host.Frames(1); // Update, on the booted game
        }
        finally
        {
            for (int i = 0; i < fields.Length; i++) fields[i].SetValue(null, saved[i]);
            Object.Destroy(go);
        }
        // For each hook, its name in hits shows it was called and a "boom" log line shows its
        // exception was logged.
        foreach (FieldInfo f in fields)
        {
            Assert.Contains(f.Name, hits);
            Assert.Contains(Host.Log, l => l.Contains("boom " + f.Name));
        }
    }

    [Fact]
    public void CJsonRoundTripAndGoalEvent()
    {
        // The round trip must keep integers as integers and keep floats, booleans and a non-ASCII
        // string unchanged.
        Assert.Equal("x", LuaRun.Call<string>(@"local t = cjson.decode(cjson.encode({a = 1, b = {1.5, 'x'}, c = true, d = 'é'}))
assert(t.a == 1 and math.type(t.a) == 'integer' and t.b[1] == 1.5 and t.c == true and t.d == 'é')
return t.b[2]"));
        // Sends a JSON string to the goal event's Lua handler, which logs the ball and goal
        // values.
        APP.EventManager.CallLuaFunc(EventNames.GoalEventMessage, "{\"ball\":3,\"goal\":1}");
        Assert.Equal("callback_goal_event_message ball 3 goal 1", Host.Log.Last());
    }
}
