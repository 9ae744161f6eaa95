/*
 * Holds a name-to-LuaFunction registry so C# code can call Lua callbacks by name. AddLuaFunc
 * stores or replaces the function under its name, and each CallLuaFunc overload looks the name up
 * and passes its arguments straight to LuaFunction.Call. A function must be registered before it
 * is called. An unknown name is reported with Debug.LogError and otherwise ignored, so a missed
 * registration only shows up in the log.
 */
using LuaInterface;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : Singleton<EventManager>
{

    private Dictionary<string, LuaFunction> luaFuncDict = new Dictionary<string, LuaFunction>();

    public void AddLuaFunc(string funcName, LuaFunction luaFunc)
    {
        // Recreates the table if the field has been set to null, so registering always has
        // somewhere to store the entry.
        if (luaFuncDict == null)
        {
            luaFuncDict = new Dictionary<string, LuaFunction>();
        }

        // Re-registering a name replaces the old function, so the latest registration wins; the
        // replaced LuaFunction is not disposed here.
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName] = luaFunc;
        }
        else
        {
            luaFuncDict.Add(funcName, luaFunc);
        }
    }

    /// <summary>
    /// Calls with no arguments. The overloads below differ only in the argument types and order
    /// they forward to Call, e.g. selfId then otherId.
    /// </summary>
    public void CallLuaFunc(string funcName)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call();
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName, bool isBool)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(isBool);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName, string msg)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(msg);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName, string key, string msg)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(key, msg);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName, int selfId, int otherId)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(selfId, otherId);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName,int selfId,string otherTag)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(selfId, otherTag);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }

    public void CallLuaFunc(string funcName, int selfId)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(selfId);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }


    public void CallLuaFunc(string funcName, string index, GameObject gameObject)
    {
        if (luaFuncDict.ContainsKey(funcName))
        {
            luaFuncDict[funcName].Call(index, gameObject);
        }
        else
        {
            Debug.LogError("CallLuaFunction错误:没有找到 " + funcName);
        }
    }
}
