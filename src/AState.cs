/*
 * Runs a named state whose enter, tick and exit behaviour are Lua functions, each invoked through
 * a protected call. The enter and exit functions are disposed after their one call, and OnExit
 * also disposes the tick function, so ticking must stop once the state has been exited.
 */
using UnityEngine;
using LuaInterface;

public class AState {
	private string mStateName = "None";
	public string StateName
	{
		get
		{
			return mStateName;
		}
	}

	public void SetStateName(LuaFunction func)
	{
		if (func != null)
		{
			func.BeginPCall();
			func.PCall();
			// The name is read from the Lua return value before EndPCall. The function is then
			// disposed, so it serves exactly one call.
			mStateName = func.CheckString();
			func.EndPCall();
			func.Dispose();
		}
	}

    public StateSystem stateSystem;

    public LuaFunction onEnterFunc;
    public LuaFunction onTickFunc;
    public LuaFunction onExitFunc;

    public void OnEnter(AState from) {
        if (onEnterFunc != null) {
            onEnterFunc.BeginPCall();
            onEnterFunc.PCall();
            onEnterFunc.EndPCall();
            onEnterFunc.Dispose();
        }
    }

    public void OnTick() {
        if (onTickFunc != null) {
            onTickFunc.BeginPCall();
            onTickFunc.PCall();
            onTickFunc.EndPCall();
        }
    }

    public void OnExit(AState to) {
        if (onExitFunc != null) {
            onExitFunc.BeginPCall();
            onExitFunc.PCall();
            onExitFunc.EndPCall();
            onExitFunc.Dispose();
        }
        if (onTickFunc != null) {
            onTickFunc.Dispose();
        }
    }
}
