/*
 * Binds Singleton<FightManager> to Lua as Singleton_FightManager. It provides the static
 * GetInstance, instance methods Init and Dispose, a zero-argument New, tostring, and a read-write
 * IsDisposed flag. Every callback reads its arguments from the Lua stack, does one operation on
 * the wrapped type, and returns the number of results. Any exception is converted to a Lua error
 * rather than propagated.
 */
using System;
using LuaInterface;

public class Singleton_FightManagerWrap
{
	public static void Register(LuaState L)
	{
		// The third argument names the class on the Lua side, so scripts reach this generic type
		// as Singleton_FightManager.
		L.BeginClass(typeof(Singleton<FightManager>), typeof(object), "Singleton_FightManager");
		L.RegFunction("GetInstance", GetInstance);
		L.RegFunction("Init", Init);
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateSingleton_FightManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("IsDisposed", get_IsDisposed, set_IsDisposed);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSingleton_FightManager(IntPtr L)
	{
		try
		{
			// The argument count decides the outcome: 0 builds a new Singleton<FightManager>, and
			// any other count raises the ctor error.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				Singleton<FightManager> obj = new Singleton<FightManager>();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Singleton<FightManager>.New");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetInstance(IntPtr L)
	{
		try
		{
			// The count of 0 means the call must be Singleton_FightManager.GetInstance(). The
			// instance it returns is pushed as a wrapped object.
			ToLua.CheckArgsCount(L, 0);
			FightManager o = Singleton<FightManager>.GetInstance();
			ToLua.PushObject(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		try
		{
			// Lua must call this as obj:Init() so that the receiver is the only argument. A
			// missing or extra argument fails the count check, and a wrong type fails CheckObject.
			ToLua.CheckArgsCount(L, 1);
			Singleton<FightManager> obj = (Singleton<FightManager>)ToLua.CheckObject<Singleton<FightManager>>(L, 1);
			obj.Init();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Dispose(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// Dispose applies the same two checks before calling into the wrapped object.
			Singleton<FightManager> obj = (Singleton<FightManager>)ToLua.CheckObject<Singleton<FightManager>>(L, 1);
			obj.Dispose();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_IsDisposed(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Singleton<FightManager> obj = (Singleton<FightManager>)o;
			// The flag reaches Lua as a boolean, so it can be tested directly in a Lua if
			// statement.
			bool ret = obj.IsDisposed;
			LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index IsDisposed on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_IsDisposed(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			Singleton<FightManager> obj = (Singleton<FightManager>)o;
			// luaL_checkboolean requires a boolean in slot 2. The assignment changes the flag
			// alone and does not run Dispose.
			bool arg0 = LuaDLL.luaL_checkboolean(L, 2);
			obj.IsDisposed = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index IsDisposed on a nil value");
		}
	}
}
