/*
 * Unity entry component built on the Lua client base class. It forwards each Unity lifecycle
 * callback to the matching GameLoop delegate, and most of them log exceptions rather than letting
 * them escape. OnLoadFinished starts the config zip load and resource setup. When ConfigManager
 * reports done, Update calls InitGame, which runs myrequire.lua and main.lua, calls init_game with
 * a platform code, and registers a Lua function for each string constant in EventNames.
 * APP.GameInit stays false during that setup, so update_game and the pause and focus callbacks
 * reach Lua only afterwards.
 */
using FairyGUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameInit : LuaClient
{
    string strLog = "";
    private void Start()
    {
        QualitySettings.maxQueuedFrames = 2;
        // Keeps this component alive across the scene load started in CreateLoading.
        DontDestroyOnLoad(gameObject);
        try
        {
            GameLoop.onStart?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    protected override void OnLoadFinished()
    {
        DateTime t = DateTime.Now;

        ConfigManager.GetInstance().StartLoadConfigZip();
        APP.ABResources.Init();

        base.OnLoadFinished();

        UIObjectFactory.SetLoaderExtension(typeof(LoaderFromAB));
        UIObjectFactory.SetLoader3DExtension(typeof(LoaderFromAB3D));

        DateTime after = DateTime.Now;
        TimeSpan ts = after.Subtract(t);
        Debug.Log("OnLoadFinished ts" + ts.ToString("g"));
    }

    protected override LuaFileUtils InitLoader()
    {
        // Editor mode loads Lua through LuaResLoader; all other builds use CustomLuaLoader.
        if (Define.IsEditorMode)
        {
            return new LuaResLoader();
        }
        else
        {
            return new CustomLuaLoader();
        }
    }

	protected override void OpenLibs()
	{
		base.OpenLibs();
		OpenCJson();
	}

    /// <summary>
    /// Appends each Unity log message to strLog. It is subscribed only by GenActionJson and removed
    /// in OnApplicationQuit.
    /// </summary>
    void Log (string msg, string stackTrace, LogType type)
    {
        strLog += msg;
        strLog += "\r\n";
    }

    private void Update()
    {
        // Unlike the other callbacks, onUpdate has no try/catch. An exception here skips the
        // config check and update_game for that frame.
        GameLoop.onUpdate?.Invoke();

        // The done flag is reset before use, so InitGame runs once per completed config load,
        // even when it throws.
        if (Singleton<ConfigManager>.GetInstance().isDone) {
            Singleton<ConfigManager>.GetInstance().isDone = false;
            InitGame();
        }

        if (APP.GameInit)
        {
            // Runs every frame, but only after InitGame has finished.
            APP.EventManager.CallLuaFunc("update_game");
        }
    }

    private void OnEnable()
    {
        try
        {
            GameLoop.onEnable?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void OnDisable()
    {
        try
        {
            GameLoop.onDisable?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void LateUpdate()
    {
        try
        {
            GameLoop.onLateUpdate?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void FixedUpdate()
    {
        try
        {
            GameLoop.onFixedUpdate?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void OnDestroy()
    {
        base.OnDestroy();

        try
        {
            GameLoop.onDestroy?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void OnApplicationPause(bool isPause)
    {
        try
        {
            GameLoop.onApplicationPause?.Invoke(isPause);
            if (APP.GameInit)
            {
                APP.EventManager.CallLuaFunc("callback_on_application_pause", isPause);
            }
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

    private void OnApplicationFocus(bool isFocus)
    {
        try
        {
            GameLoop.onApplicationFocus?.Invoke(isFocus);
            if (APP.GameInit)
            {
                APP.EventManager.CallLuaFunc("callback_on_application_focus", isFocus);
            }
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }
    }

	//C#检查lua文件夹加载lua文件
	public void BeforeBundleLoad(string script)
	{
		// The returned text is run by DoString with the script name as its chunk name. A null
		// result is logged and nothing runs.
		string strFilePath = Singleton<MiddleApi>.GetInstance().getFileDataFromScript(script);
		if (strFilePath == null)
		{
			Debugger.LogError("**** fail to get lua module file: " + script);
			return;
		}
		this.luaState.DoString(strFilePath, script);
	}

    /// <summary>
    /// Shows the hot_update panel with a full bar and waits one frame so it renders. It then loads
    /// the game scene with activation held back while progress is below 0.9, which is where Unity
    /// holds an async load whose activation is off. InitGame runs right after activation is
    /// allowed.
    /// </summary>
    private IEnumerator CreateLoading()
    {
        var container = new GameObject("Loading");
        container.layer = 5;

        FairyGUI.UIPackage.AddPackage(("FairyGUI/hot_update"));
        var ui = container.AddComponent<UIPanel>();
        ui.packageName = "hot_update";
        ui.componentName = "hot_update";
        ui.fitScreen = FitScreen.FitSize;
        ui.CreateUI();

        GProgressBar progress_bar = ui.ui.GetChild("progress_bar").asProgress;
        GTextField title = ui.ui.GetChild("title").asTextField;

        progress_bar.value = 100;
        title.text = "正在加载配置......";

        yield return new WaitForEndOfFrame();

        DateTime before = DateTime.Now;

        //main-scene-load  异步加载场景
        var op = SceneManager.LoadSceneAsync("game");
        op.allowSceneActivation = false;

        while (op.progress < 0.9f) {
            yield return new WaitForEndOfFrame();
        }
        op.allowSceneActivation = true;

        DateTime after = DateTime.Now;
        TimeSpan ts = after.Subtract(before);
        Debug.Log("ControlManager===" + " InitGame==" + ts.ToString("g"));
        InitGame();
    }

    private void InitGame()
    {
        APP.GameInit = false;

        APP.LuaState = this.luaState;

        // Platform code passed to init_game: 0 by default, 1 on Android, 2 on iPhone. The iPhone
        // check runs last, so it wins if both flags are set.
        int type = 0;
        if (Define.IsAndroid)
        {
            type = 1;
        }
        if(Define.IsIphone)
        {
            type = 2;
        }

        Debug.Log("------> unity debug init game type " + type.ToString());

        APP.ABResources.LoadBundle("luas_lua.ab");

        // 初始化main.lua
        BeforeBundleLoad("myrequire.lua");
        BeforeBundleLoad("main.lua");
        using (LuaFunction init_game = luaState.GetFunction("init_game"))
        {
            init_game.BeginPCall();
            init_game.Push(type);
            init_game.PCall();
            init_game.EndPCall();
        }


        // The EventNames instance is only used to get its type. GetRawConstantValue throws for
        // fields that are not constants, so every public field of that type must be a constant.
        // Each string value is both the event key and the name of the Lua function looked up.
        foreach (FieldInfo info in new EventNames().GetType().GetFields())
        {
            if (typeof(String) == info.GetRawConstantValue().GetType())
            {
                APP.EventManager.AddLuaFunc((string)info.GetRawConstantValue(), luaState.GetFunction((string)info.GetRawConstantValue(), true));
            }
        }

        APP.GameInit = true;
    }

    private void ConnectionEmmyLua()
    {
        using (LuaFunction func = luaState.GetFunction("connect_emmylua"))
        {
            func.Call();
        }
    }

    void OnApplicationQuit()
    {
        base.OnApplicationQuit();
        
        try
        {
            GameLoop.onApplicationQuit?.Invoke();
        }
        catch (Exception e)
        {
            Debugger.LogException(e);
        }

        Application.logMessageReceived -= Log;

    }


    /// <summary>
    /// Builds a fresh LuaState apart from the normal startup path and adds the Luas folder search
    /// paths. It then runs myrequire.lua and main.lua and returns the string that out_action_file
    /// produces from the Luas folder path. Log capture starts here and is removed on quit.
    /// </summary>
    public string GenActionJson()
    {
        Application.logMessageReceived += Log;

        LuaResLoader loader = new LuaResLoader();
        luaState = new LuaState();

        base.OpenLibs();
        OpenCJson();

        luaState.LuaSetTop(0);

        Bind();

		//将lua脚本与资源脚本分开寻找路径
		string root = PathHelper.DataPath + "\\Logic\\Luas";
		luaState.AddSearchPath(root);
		string x = PathHelper.DataPath + "\\Logic\\Luas\\?\\init.lua";
		luaState.AddSearchPath(x);
		string x2 = PathHelper.DataPath + "\\Logic\\Luas\\?\\?.lua";
		luaState.AddSearchPath(x2);

		luaState.Start();
		APP.ABResources.LoadBundle("luas_lua.ab");
		// 初始化main.lua
		BeforeBundleLoad("myrequire.lua");
		BeforeBundleLoad("main.lua");
        string ret = null;
		using (LuaFunction init_game = luaState.GetFunction("out_action_file"))
		{
			init_game.BeginPCall();
            init_game.Push(PathHelper.DataPath + "/Logic/Luas/");
			init_game.PCall();
            // The return value is read between PCall and EndPCall, as in the other Lua calls here.
            ret = init_game.CheckValue<string>();
            init_game.EndPCall();
        }
        Debug.Log("GenActionJson");
        return ret;
    }
}
