/*
 * Exposes ServerDataDict to Lua through ToLua. Register declares the class, a zero-argument
 * constructor, a string conversion and ten fields, and each field is backed by one getter and one
 * setter callback. When Lua reads or writes a field, the runtime calls the matching static
 * callback with the state pointer. The callback takes the instance from stack slot 1 (a setter
 * also takes the new value from slot 2) and returns how many values it pushed. Any exception is
 * caught and turned into a Lua error, so it never crosses back into native code.
 */
using System;
using System.Collections.Generic;
using LuaInterface;

public class ServerDataDictWrap
{
	public static void Register(LuaState L)
	{
		// BeginClass opens the class table with object as its base. Every RegFunction and RegVar
		// call up to EndClass attaches to that table, so these calls must stay between the two.
		L.BeginClass(typeof(ServerDataDict), typeof(object), null);
		L.RegFunction("New", _CreateServerDataDict);
		// Routing __tostring to ToLua.op_ToString lets tostring(obj) in Lua produce text for the
		// wrapped instance.
		L.RegFunction("__tostring", ToLua.op_ToString);
		// Each RegVar pairs the field name that Lua scripts index with a getter and a setter, and
		// the string must match what scripts use. The getter and setter share one name and one
		// error message.
		L.RegVar("gate_ip", get_gate_ip, set_gate_ip);
		L.RegVar("log_ip", get_log_ip, set_log_ip);
		L.RegVar("res_ip", get_res_ip, set_res_ip);
		L.RegVar("is_house", get_is_house, set_is_house);
		L.RegVar("ani_addiction", get_ani_addiction, set_ani_addiction);
		L.RegVar("download_url", get_download_url, set_download_url);
		L.RegVar("hot_update", get_hot_update, set_hot_update);
		L.RegVar("hot_update_version", get_hot_update_version, set_hot_update_version);
		L.RegVar("user_debug_list", get_user_debug_list, set_user_debug_list);
		L.RegVar("is_debug", get_is_debug, set_is_debug);
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks the method as a callback entered from native code. Like every callback
	/// here, it receives the raw state pointer and returns the count of results it left on the
	/// stack.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateServerDataDict(IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments passed. ServerDataDict.New() gives 0 and
			// builds an instance, while New(x) gives 1 and falls to the error branch.
			int count = LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				ServerDataDict obj = new ServerDataDict();
				ToLua.PushObject(L, obj);
				// Returning 1 tells Lua that the single value just pushed, the new instance, is
				// the call's result.
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ServerDataDict.New");
			}
		}
		catch(Exception e)
		{
			// Constructor failures are converted to a Lua error here.
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_gate_ip(IntPtr L)
	{
		// o is declared before the try block so the catch block can pass whatever ToObject
		// returned, still null if it failed, to toluaL_exception together with the field-specific
		// message.
		object o = null;

		try
		{
			// Slot 1 holds the instance Lua indexed, so obj.gate_ip in Lua lands here with obj. If
			// that slot holds nil, obj is null and the property read throws
			// NullReferenceException. If it holds another type, the cast throws
			// InvalidCastException. Both cases end in the catch block.
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string ret = obj.gate_ip;
			LuaDLL.lua_pushstring(L, ret);
			// A getter always leaves exactly one value, so it returns 1.
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index gate_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_log_ip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string ret = obj.log_ip;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index log_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_res_ip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string ret = obj.res_ip;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index res_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_is_house(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// is_house is an int and is pushed as a Lua number, not a boolean. A Lua test such as
			// if obj.is_house then is true even for 0, because Lua treats only nil and false as
			// false.
			int ret = obj.is_house;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index is_house on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_ani_addiction(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// Like is_house, this int reaches Lua as a number, so scripts must compare it against
			// a value rather than test its truth.
			int ret = obj.ani_addiction;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index ani_addiction on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_download_url(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string ret = obj.download_url;
			LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index download_url on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_hot_update(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// hot_update is an object, so it goes through PushObject instead of a primitive push.
			HostInfoConfig ret = obj.hot_update;
			ToLua.PushObject(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hot_update on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_hot_update_version(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			List<HostInfoConfig> ret = obj.hot_update_version;
			// Both list fields are pushed with PushSealed rather than PushObject.
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hot_update_version on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_user_debug_list(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			List<int> ret = obj.user_debug_list;
			ToLua.PushSealed(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index user_debug_list on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_is_debug(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// is_debug is also an int pushed as a number, so 0 is still truthy in a Lua condition.
			int ret = obj.is_debug;
			LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index is_debug on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_gate_ip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// Slot 2 holds the value on the right side of the Lua assignment, and CheckString
			// validates it as a string before the field is written.
			string arg0 = ToLua.CheckString(L, 2);
			obj.gate_ip = arg0;
			// An assignment yields no values, so every setter returns 0.
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index gate_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_log_ip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.log_ip = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index log_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_res_ip(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.res_ip = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index res_ip on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_is_house(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// luaL_checknumber returns a double, and the cast drops the fractional part.
			// obj.is_house = 2.9 stores 2, and -1.5 stores -1.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.is_house = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index is_house on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_ani_addiction(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// The same truncation applies here: 3.7 from Lua becomes 3.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.ani_addiction = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index ani_addiction on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_download_url(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			string arg0 = ToLua.CheckString(L, 2);
			obj.download_url = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index download_url on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_hot_update(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// The generic CheckObject verifies that slot 2 holds a HostInfoConfig before the
			// assignment, so a wrong type raises an error instead of storing a bad reference.
			HostInfoConfig arg0 = (HostInfoConfig)ToLua.CheckObject<HostInfoConfig>(L, 2);
			obj.hot_update = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hot_update on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_hot_update_version(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// The non-generic CheckObject takes the target type as an argument and applies the
			// same check for List<HostInfoConfig>.
			List<HostInfoConfig> arg0 = (List<HostInfoConfig>)ToLua.CheckObject(L, 2, typeof(List<HostInfoConfig>));
			obj.hot_update_version = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index hot_update_version on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_user_debug_list(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// The same check applies for List<int>. A list of another element type fails here.
			List<int> arg0 = (List<int>)ToLua.CheckObject(L, 2, typeof(List<int>));
			obj.user_debug_list = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index user_debug_list on a nil value");
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_is_debug(IntPtr L)
	{
		object o = null;

		try
		{
			o = ToLua.ToObject(L, 1);
			ServerDataDict obj = (ServerDataDict)o;
			// The value is truncated toward zero like the other int setters, so is_debug = 1.5
			// stores 1.
			int arg0 = (int)LuaDLL.luaL_checknumber(L, 2);
			obj.is_debug = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e, o, "attempt to index is_debug on a nil value");
		}
	}
}
