/*
 * Binds Singleton<AssetManager> to Lua as Singleton_AssetManager. It provides the static
 * GetInstance, instance methods Init and Dispose, a zero-argument New, tostring, and the
 * IsDisposed flag with a getter and a setter. Each callback checks its stack first, makes one call
 * or field access, and returns the number of values it pushed, while exceptions are reported as
 * Lua errors.
 */
using System;
using LuaInterface;

public class Singleton_AssetManagerWrap
{
	public static void Register(LuaState L)
	{
		// The explicit name is how Lua refers to this generic type, so scripts use
		// Singleton_AssetManager.
		L.BeginClass(typeof(Singleton<AssetManager>), typeof(object), "Singleton_AssetManager");
		L.RegFunction("GetInstance", GetInstance);
		L.RegFunction("Init", Init);
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateSingleton_AssetManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("IsDisposed", get_IsDisposed, set_IsDisposed);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSingleton_AssetManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only a call with no arguments constructs an object. Singleton_AssetManager.New(1)
			// raises the ctor error instead.
			if (count == 0)
			{
				Singleton<AssetManager> obj = new Singleton<AssetManager>();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Singleton<AssetManager>.New");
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
			// GetInstance takes no arguments, so it must be called with a dot. A colon call passes
			// the class table and fails CheckArgsCount(L, 0).
			ToLua.CheckArgsCount(L, 0);
			AssetManager o = Singleton<AssetManager>.GetInstance();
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
			// The one argument allowed is the receiver that obj:Init() places in slot 1, and
			// CheckObject rejects anything that is not a Singleton<AssetManager>.
			ToLua.CheckArgsCount(L, 1);
			Singleton<AssetManager> obj = (Singleton<AssetManager>)ToLua.CheckObject<Singleton<AssetManager>>(L, 1);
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
			// Dispose is validated the same way: a single self argument of the wrapped type.
			Singleton<AssetManager> obj = (Singleton<AssetManager>)ToLua.CheckObject<Singleton<AssetManager>>(L, 1);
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
			// ToObject with a plain cast is used here instead of CheckObject, so a nil receiver
			// surfaces as a NullReferenceException reported with the nil-index message.
			o = ToLua.ToObject(L, 1);
			Singleton<AssetManager> obj = (Singleton<AssetManager>)o;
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
			Singleton<AssetManager> obj = (Singleton<AssetManager>)o;
			// The new value must be a boolean in slot 2. Writing it only sets the flag; no Dispose
			// logic runs.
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
