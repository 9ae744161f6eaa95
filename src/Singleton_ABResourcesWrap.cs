/*
 * Binds Singleton<ABResources> to Lua under the name Singleton_ABResources. It provides a static
 * GetInstance, instance methods Init and Dispose, a zero-argument New, tostring, and a read-write
 * IsDisposed flag. Each callback validates its arguments, performs one call or field access, and
 * returns the count of values pushed, while exceptions become Lua errors.
 */
using System;
using LuaInterface;

public class Singleton_ABResourcesWrap
{
	public static void Register(LuaState L)
	{
		// The third argument supplies the Lua-side name, so scripts use Singleton_ABResources
		// rather than the generic C# type name.
		L.BeginClass(typeof(Singleton<ABResources>), typeof(object), "Singleton_ABResources");
		L.RegFunction("GetInstance", GetInstance);
		L.RegFunction("Init", Init);
		L.RegFunction("Dispose", Dispose);
		L.RegFunction("New", _CreateSingleton_ABResources);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("IsDisposed", get_IsDisposed, set_IsDisposed);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSingleton_ABResources(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				Singleton<ABResources> obj = new Singleton<ABResources>();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Singleton<ABResources>.New");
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
			// CheckArgsCount(L, 0) requires a dot call with no arguments.
			// Singleton_ABResources:GetInstance() would pass the class table as an argument and
			// fail this check.
			ToLua.CheckArgsCount(L, 0);
			ABResources o = Singleton<ABResources>.GetInstance();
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
			// Init is an instance method, so Lua must call it as obj:Init(). That puts obj in slot
			// 1 and makes the count exactly 1, and CheckObject then rejects a value of any other
			// type.
			ToLua.CheckArgsCount(L, 1);
			Singleton<ABResources> obj = (Singleton<ABResources>)ToLua.CheckObject<Singleton<ABResources>>(L, 1);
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
			// Dispose follows the same rule as Init: exactly one argument, which must be a
			// Singleton<ABResources>.
			Singleton<ABResources> obj = (Singleton<ABResources>)ToLua.CheckObject<Singleton<ABResources>>(L, 1);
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
			Singleton<ABResources> obj = (Singleton<ABResources>)o;
			// The getter pushes the flag as a real Lua boolean, so a Lua condition sees false when
			// it is unset.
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
			Singleton<ABResources> obj = (Singleton<ABResources>)o;
			// luaL_checkboolean reads slot 2 as a boolean. Assigning IsDisposed from Lua changes
			// only the flag and does not call Dispose.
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
