/*
 * Binds Singleton<FightMusicManager> to Lua as Singleton_FightMusicManager. It provides the static
 * GetInstance, instance methods Init and Dispose, a zero-argument New, tostring, and an IsDisposed
 * flag that can be read and written. Each callback validates what is on the Lua stack, performs a
 * single call or field access, and reports how many values it pushed. A thrown exception is caught
 * and returned to Lua as an error.
 */
using System;
using LuaInterface;

public class Singleton_FightMusicManagerWrap
{
	public static void Register(LuaState L)
	{
		// Scripts use the explicit name Singleton_FightMusicManager because the generic C# type is
		// registered under that Lua name.
		L.BeginClass(typeof(Singleton<FightMusicManager>), typeof(object), "Singleton_FightMusicManager");
		L.RegFunction("GetInstance", GetInstance);
		L.RegFunction("Init", Init);
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateSingleton_FightMusicManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("IsDisposed", get_IsDisposed, set_IsDisposed);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSingleton_FightMusicManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// A constructor call with zero arguments creates the object. Passing anything makes
			// lua_gettop nonzero and raises the ctor error.
			if (count == 0)
			{
				Singleton<FightMusicManager> obj = new Singleton<FightMusicManager>();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Singleton<FightMusicManager>.New");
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
			// GetInstance accepts no arguments, so only the dot form works.
			// Singleton_FightMusicManager:GetInstance() passes the class table and fails the count
			// check.
			ToLua.CheckArgsCount(L, 0);
			FightMusicManager o = Singleton<FightMusicManager>.GetInstance();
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
			// Called as obj:Init(), the receiver is the single argument. CheckObject then confirms
			// that it is a Singleton<FightMusicManager> before Init runs.
			ToLua.CheckArgsCount(L, 1);
			Singleton<FightMusicManager> obj = (Singleton<FightMusicManager>)ToLua.CheckObject<Singleton<FightMusicManager>>(L, 1);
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
			// Dispose requires the same single receiver of the wrapped type.
			Singleton<FightMusicManager> obj = (Singleton<FightMusicManager>)ToLua.CheckObject<Singleton<FightMusicManager>>(L, 1);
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
			// Slot 1 is read with ToObject and a cast, so a nil or mistyped receiver throws inside
			// the try block and is reported with the IsDisposed nil-index message.
			o = ToLua.ToObject(L, 1);
			Singleton<FightMusicManager> obj = (Singleton<FightMusicManager>)o;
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
			Singleton<FightMusicManager> obj = (Singleton<FightMusicManager>)o;
			// The value in slot 2 must be a boolean. Writing it from Lua sets the flag directly
			// without calling Dispose.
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
