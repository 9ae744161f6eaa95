// Stand-in for ToLua's LuaInterface (not ToLua): the Lua state, over KeraLua (Lua 5.4), with class registration.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>
    /// This attribute does nothing in this stub, while under Unity's IL2CPP the real attribute
    /// marks a static method that native code may call back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }

    public class LuaException : Exception { public LuaException(string msg) : base(msg) { } }

    public static class Debugger
    {
        public static void Log(string msg) => Debug.Log(msg);
        public static void LogWarning(string msg) => Debug.LogWarning(msg);
        public static void LogError(string msg) => Debug.LogError(msg);
        public static void LogException(Exception e) => Debug.LogException(e);
    }

    public class LuaState : IDisposable
    {
        // A C# function never raises a Lua error (a longjmp over managed frames hangs the process): it returns
        // Marker and the message, and wrap's Lua closure calls error(). A class table is also the metatable of
        // its objects: __index tries the getters, then the functions, along the base classes; read on the class
        // table itself, a getter runs with no object (ToLua's "attempt to index x on a nil value").
        const string Setup = @"
local M, gc, log, search = ...
local error, rawget, select, setmetatable, tostring = error, rawget, select, setmetatable, tostring
local function ret(...) if ... == M then error((select(2, ...)), 0) end return ... end
local function wrap(f) return function(...) return ret(f(...)) end end
gc = wrap(gc)
local function find(c, t, k)
  repeat local f = rawget(c, t)[k] if f then return f end c = rawget(c, '.base') until not c
end
local function class(base)
  local c = {['.get'] = {}, ['.set'] = {}, ['.base'] = base, __gc = gc, __tolua = true}
  function c.__index(o, k)
    local g = find(c, '.get', k)
    if g then return g(o) end
    local m = c
    repeat local v = rawget(m, k) if v ~= nil then return v end m = rawget(m, '.base') until not m
  end
  function c.__newindex(o, k, v)
    local s = find(c, '.set', k)
    if not s then error('field or property ' .. tostring(k) .. ' does not exist', 2) end
    s(o, v)
  end
  return setmetatable(c, {__index = function(_, k) local g = find(c, '.get', k) if g then return g() end end})
end
function print(...)
  local n, t = select('#', ...), {...}
  for i = 1, n do t[i] = tostring(t[i]) end
  log(table.concat(t, '\t', 1, n))
end
table.insert(package.searchers, 2, wrap(search))
return wrap, class, setmetatable({}, {__mode = 'v'})";

        internal static readonly IntPtr Marker = (IntPtr)0x70A1;
        static readonly Dictionary<IntPtr, LuaState> states = new Dictionary<IntPtr, LuaState>();
        // Every delegate handed to Lua stays referenced here, so the GC never collects a callback Lua holds.
        static readonly Dictionary<LuaCSFunction, KeraLua.LuaFunction> keep = new Dictionary<LuaCSFunction, KeraLua.LuaFunction>();

        internal Lua L;
        readonly int wrapRef, classRef, uboxRef;
        readonly Dictionary<Type, int> metas = new Dictionary<Type, int>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<int, object> objs = new Dictionary<int, object>();
        int nextId;

        public LuaState()
        {
            L = new Lua { Encoding = Encoding.UTF8 };
            states[L.Handle] = this;
            L.LoadString(Setup, "=tolua");
            L.PushLightUserData(Marker);
            L.PushCFunction(Keep(Gc));
            L.PushCFunction(Keep(Print));
            L.PushCFunction(Keep(Search));
            if (L.PCall(4, 3, 0) != LuaStatus.OK) throw new LuaException(L.ToString(-1, false));
            uboxRef = L.Ref(LuaRegistry.Index);
            classRef = L.Ref(LuaRegistry.Index);
            wrapRef = L.Ref(LuaRegistry.Index);
            NewClass(typeof(object), null);
            RegFunction("__tostring", ToLua.op_ToString);
            L.Pop(1);
        }

        internal static LuaState Get(IntPtr L) => states[Lua.FromIntPtr(L).MainThread.Handle];

        static KeraLua.LuaFunction Keep(LuaCSFunction f)
        {
            if (!keep.TryGetValue(f, out var k)) keep[f] = k = new KeraLua.LuaFunction(f);
            return k;
        }

        // Pushes f wrapped in the Lua closure that turns its error marker into error().
        internal void PushCS(LuaCSFunction f)
        {
            L.RawGetInteger(LuaRegistry.Index, wrapRef);
            L.PushCFunction(Keep(f));
            L.Call(1, 1);
        }

        int MetaOf(Type t)
        {
            int r;
            while (!metas.TryGetValue(t, out r)) t = t.BaseType ?? typeof(object);
            return r;
        }

        void NewClass(Type t, Type baseType)
        {
            L.RawGetInteger(LuaRegistry.Index, classRef);
            if (baseType == null) L.PushNil(); else L.RawGetInteger(LuaRegistry.Index, MetaOf(baseType));
            L.Call(1, 1);
            L.PushCopy(-1);
            metas[t] = L.Ref(LuaRegistry.Index);
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            NewClass(t, baseType ?? typeof(object));
            L.PushCopy(-1);
            L.SetGlobal(name ?? t.Name);
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            PushCS(func);
            L.SetField(-2, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            foreach (var (table, f) in new[] { (".get", get), (".set", set) })
            {
                if (f == null) continue;
                L.GetField(-1, table);
                PushCS(f);
                L.SetField(-2, name);
                L.Pop(1);
            }
        }

        public void EndClass() => L.Pop(1);

        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            // Only a global with exactly this name is looked up here, unlike ToLua, whose
            // GetFunction also follows a dotted path such as a function held in a table field.
            if (L.GetGlobal(name) == LuaType.Function) return new LuaFunction(this, L.Ref(LuaRegistry.Index));
            L.Pop(1);
            if (beLogMiss) Debugger.LogWarning("Lua function " + name + " not exists");
            return null;
        }

        public void DoString(string chunk, string chunkName = "LuaState.cs")
        {
            int top = L.GetTop();
            if (L.LoadString(chunk, "@" + chunkName) != LuaStatus.OK || L.PCall(0, 0, 0) != LuaStatus.OK) throw Error(top);
        }

        internal LuaException Error(int top)
        {
            string msg = L.ToString(-1, false);
            L.SetTop(top);
            return new LuaException(msg);
        }

        // A folder gets "/?.lua"; a pattern with '?' is taken as it is.
        public void AddSearchPath(string fullPath)
        {
            // No check that the path is absolute is made in this stub, unlike ToLua, which throws
            // a LuaException for a path that is not rooted.
            string path = fullPath.Replace('\\', '/');
            if (!path.Contains('?')) path = path.TrimEnd('/') + "/?.lua";
            LuaFileUtils.Instance?.AddSearchPath(path);
            L.GetGlobal("package");
            L.PushString(path + ";" + (L.GetField(-1, "path") == LuaType.String ? L.ToString(-1, false) : ""));
            L.SetField(-3, "path");
            L.Pop(2);
        }

        /// <summary>
        /// Start only logs in this stub, unlike ToLua, where it also opens the base Lua libraries
        /// that its Lua side relies on.
        /// </summary>
        public void Start() => Debugger.Log("LuaState start");

        public void LuaSetTop(int newTop) => L.SetTop(newTop);

        public void Dispose()
        {
            if (L == null) return;
            states.Remove(L.Handle);
            L.Close();
            L = null;
            ids.Clear();
            objs.Clear();
        }

        // One userdata per object (its id inside), kept in a weak table while Lua holds it; __gc frees the id.
        internal void PushObject(Lua l, object o)
        {
            if (o == null) { l.PushNil(); return; }
            l.RawGetInteger(LuaRegistry.Index, uboxRef);
            if (ids.TryGetValue(o, out int id))
            {
                if (l.RawGetInteger(-1, id) == LuaType.UserData) { l.Remove(-2); return; }
                l.Pop(1);
            }
            ids[o] = id = ++nextId;
            objs[id] = o;
            Marshal.WriteInt32(l.NewUserData(sizeof(int)), id);
            l.RawGetInteger(LuaRegistry.Index, MetaOf(o.GetType()));
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
        }

        internal object ToObject(Lua l, int idx)
        {
            if (l.Type(idx) != LuaType.UserData || l.GetMetaField(idx, "__tolua") == LuaType.Nil) return null;
            l.Pop(1);
            return objs.TryGetValue(Marshal.ReadInt32(l.ToUserData(idx)), out object o) ? o : null;
        }

        internal void PushVar(Lua l, object o)
        {
            switch (o)
            {
                case bool b: l.PushBoolean(b); break;
                case string s: l.PushString(s); break;
                case int or long or short or byte or sbyte or ushort or uint: l.PushInteger(Convert.ToInt64(o)); break;
                case float or double: l.PushNumber(Convert.ToDouble(o)); break;
                default: PushObject(l, o); break;
            }
        }

        internal object ToVar(Lua l, int idx)
        {
            switch (l.Type(idx))
            {
                case LuaType.String: return l.ToString(idx, false);
                case LuaType.Number: return l.IsInteger(idx) ? l.ToInteger(idx) : l.ToNumber(idx);
                case LuaType.Boolean: return l.ToBoolean(idx);
                default: return ToObject(l, idx);
            }
        }

        static int Gc(IntPtr L)
        {
            try
            {
                Lua l = Lua.FromIntPtr(L);
                if (!states.TryGetValue(l.MainThread.Handle, out LuaState s)) return 0;
                int id = Marshal.ReadInt32(l.ToUserData(1));
                if (s.objs.Remove(id, out object o) && s.ids.TryGetValue(o, out int cur) && cur == id) s.ids.Remove(o);
                return 0;
            }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }

        static int Print(IntPtr L)
        {
            try { Debug.Log(Lua.FromIntPtr(L).ToString(1, false)); return 0; }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }

        // package.searchers entry: `require "a.b"` reads "a/b" through LuaFileUtils.Instance.
        static int Search(IntPtr L)
        {
            try
            {
                Lua l = Lua.FromIntPtr(L);
                string name = l.ToString(1, false).Replace('.', '/');
                byte[] buffer = LuaFileUtils.Instance?.ReadFile(name);
                if (buffer == null) { l.PushString("no file '" + name + "' in LuaFileUtils"); return 1; }
                return l.LoadBuffer(buffer, "@" + name) == LuaStatus.OK ? 1 : LuaDLL.luaL_throw(L, l.ToString(-1, false));
            }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }
    }
}
