// Stand-in for ToLua's LuaInterface (not ToLua): the stack helpers that the generated wraps call, over KeraLua.
using System;
using KeraLua;

namespace LuaInterface
{
    public static class LuaDLL
    {
        public static int lua_gettop(IntPtr L) => Lua.FromIntPtr(L).GetTop();
        public static void lua_pushboolean(IntPtr L, bool b) => Lua.FromIntPtr(L).PushBoolean(b);
        public static void lua_pushstring(IntPtr L, string s) { Lua l = Lua.FromIntPtr(L); if (s == null) l.PushNil(); else l.PushString(s); }
        public static void lua_pushinteger(IntPtr L, long n) => Lua.FromIntPtr(L).PushInteger(n);

        /// <summary>
        /// A bad argument throws a C# LuaException here, unlike Lua's luaL_checknumber, which
        /// raises a Lua error.
        /// </summary>
        public static double luaL_checknumber(IntPtr L, int idx) => Lua.FromIntPtr(L).ToNumberX(idx) ?? throw ToLua.TypeError(L, idx, "number");

        public static bool luaL_checkboolean(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            return l.Type(idx) == LuaType.Boolean ? l.ToBoolean(idx) : throw ToLua.TypeError(L, idx, "boolean");
        }

        // Never lua_error here (see LuaState): the marker and the message go back, and the wrapping closure raises.
        public static int luaL_throw(IntPtr L, string message)
        {
            Lua l = Lua.FromIntPtr(L);
            l.PushLightUserData(LuaState.Marker);
            l.PushString(message);
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception e) => luaL_throw(L, e.Message);

        // With no live object the given message ("attempt to index x on a nil value") is raised, else the exception's.
        public static int toluaL_exception(IntPtr L, Exception e, object o, string msg) =>
            luaL_throw(L, (o is UnityEngine.Object u ? u != null : o != null) ? e.Message : msg);
    }

    public static class ToLua
    {
        internal static LuaException TypeError(IntPtr L, int idx, string expected)
        {
            Lua l = Lua.FromIntPtr(L);
            return new LuaException("bad argument #" + idx + " (" + expected + " expected, got " + l.TypeName(l.Type(idx)) + ")");
        }

        public static void PushObject(IntPtr L, object o) => LuaState.Get(L).PushObject(Lua.FromIntPtr(L), o);
        public static void PushSealed<T>(IntPtr L, T o) => PushObject(L, o);
        public static object ToObject(IntPtr L, int idx) => LuaState.Get(L).ToObject(Lua.FromIntPtr(L), idx);

        public static T CheckObject<T>(IntPtr L, int idx) => (T)CheckObject(L, idx, typeof(T));

        public static object CheckObject(IntPtr L, int idx, Type t)
        {
            if (Lua.FromIntPtr(L).IsNoneOrNil(idx)) return null;
            object o = ToObject(L, idx);
            return t.IsInstanceOfType(o) ? o : throw TypeError(L, idx, t.Name);
        }

        public static string CheckString(IntPtr L, int idx)
        {
            Lua l = Lua.FromIntPtr(L);
            switch (l.Type(idx))
            {
                case LuaType.None:
                case LuaType.Nil: return null;
                case LuaType.String:
                case LuaType.Number: return l.ToString(idx, false);
                default: throw TypeError(L, idx, "string");
            }
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int c = LuaDLL.lua_gettop(L);
            if (c != count) throw new LuaException("no overload for method takes '" + c + "' arguments");
        }

        public static int op_ToString(IntPtr L)
        {
            try
            {
                LuaDLL.lua_pushstring(L, ToObject(L, 1)?.ToString());
                return 1;
            }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }
    }
}
