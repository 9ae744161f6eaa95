/*
 * Checks the booted game's start-up: the GameInit from Host.Boot logs the Lua start and init_game,
 * advances a Lua frame counter once per frame, and passes pause and focus to Lua callbacks. A
 * second GameInit is created to check that quitting clears its Lua state and calls the GameLoop
 * quit and destroy hooks, while the shared state keeps working. The second test checks that a
 * missing module is logged and skipped, and that init_game runs again only when ConfigManager
 * reports a finished load, after which the flag is reset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Xunit;

public class StartTests
{
    /// <summary>
    /// Counts only exact "init_game type 0" lines.
    /// </summary>
    static int Inits => Host.Log.Count(l => l == "init_game type 0");

    [Fact]
    public void StartRunsLuaEachFrameForwardsPauseFocusAndQuits()
    {
        GameObject loader = Host.Boot();
        Assert.True(APP.GameInit);
        Assert.Contains("LuaState start", Host.Log);
        Assert.Contains("------> unity debug init game type 0", Host.Log);
        Assert.Contains("myrequire cjson", Host.Log);
        Assert.True(Inits > 0);
        // frame_count is a Lua global, and three frames must raise it by exactly 3.
        long frames = LuaRun.Call<long>("return frame_count");
        Host.Frames(3);
        Assert.Equal(frames + 3, LuaRun.Call<long>("return frame_count"));

        int n = Host.Log.Count;
        // Each message must produce its Lua callback line, with its flag, in the order sent.
        loader.SendMessage("OnApplicationPause", true);
        loader.SendMessage("OnApplicationFocus", false);
        loader.SendMessage("OnApplicationPause", false);
        loader.SendMessage("OnApplicationFocus", true);
        Assert.Equal(new[] { "callback_on_application_pause true", "callback_on_application_focus false",
            "callback_on_application_pause false", "callback_on_application_focus true" }, Host.Log.Skip(n));

        // Quitting closes a GameInit's Lua state (a second one: the booted game stays up for the other tests).
        var hits = new List<string>();
        // The hooks are saved and restored in finally, so the booted game keeps its own handlers.
        var (quit, destroy) = (GameLoop.onApplicationQuit, GameLoop.onDestroy);
        GameLoop.onApplicationQuit = () => hits.Add("quit");
        GameLoop.onDestroy = () => hits.Add("destroy");
        var other = new GameObject("GameLoader");
        // luaState is a private field of LuaClient. It is set once the active object gets its
        // GameInit and is null after OnApplicationQuit.
        FieldInfo state = typeof(LuaClient).GetField("luaState", BindingFlags.Instance | BindingFlags.NonPublic);
        try
        {
            GameInit game = other.AddComponent<GameInit>();
            Assert.NotNull(state.GetValue(game));
            other.SendMessage("OnApplicationQuit");
            Assert.Null(state.GetValue(game));
            Object.Destroy(other);
        }
        finally { (GameLoop.onApplicationQuit, GameLoop.onDestroy) = (quit, destroy); }
        // Both hooks run, quit before destroy.
        Assert.Equal(new[] { "quit", "destroy" }, hits);
        // The shared state still evaluates code after the second state is closed.
        Assert.Equal(2L, LuaRun.Call<long>("return 1 + 1"));
    }

    [Fact]
    public void MissingScriptIsSkippedAndInitGameRunsOncePerFinishedLoad()
    {
        GameInit game = Host.Boot().GetComponent<GameInit>();
        // An unknown file name is logged and skipped without throwing.
        game.BeforeBundleLoad("nope.lua");
        Assert.Contains("**** fail to get lua module file: nope.lua", Host.Log);

        Host.Frames(1);
        int n = Inits;
        Host.Frames(2);
        Assert.Equal(n, Inits);
        // Setting isDone causes exactly one more init_game within three frames, after which the
        // flag is back to false.
        ConfigManager.GetInstance().isDone = true; // a config load finishing
        Host.Frames(3);
        Assert.Equal(n + 1, Inits);
        Assert.False(ConfigManager.GetInstance().isDone);
        Assert.True(APP.GameInit);
    }
}
