// Stand-in for ToLua's LuaInterface (not ToLua): a Lua function held from C# by a registry reference, over KeraLua.
using System;
using KeraLua;

namespace LuaInterface
{
    public class LuaFunction : IDisposable
    {
        readonly LuaState state;
        int reference, oldTop, pos;

        internal LuaFunction(LuaState state, int reference) { this.state = state; this.reference = reference; }

        Lua L => state.L;

        public void BeginPCall()
        {
            oldTop = L.GetTop();
            L.RawGetInteger(LuaRegistry.Index, reference);
        }

        public void Push(object o) => state.PushVar(L, o);

        // A Lua error comes back as a LuaException with the Lua message; the stack is restored first.
        public void PCall()
        {
            if (L.PCall(L.GetTop() - oldTop - 1, -1, 0) != LuaStatus.OK) throw state.Error(oldTop);
            pos = oldTop + 1;
        }

        public string CheckString() => ToLua.CheckString(L.Handle, pos++);

        public T CheckValue<T>()
        {
            object o = state.ToVar(L, pos++);
            return o == null || o is T ? (T)o : (T)Convert.ChangeType(o, typeof(T));
        }

        public void EndPCall() => L.SetTop(oldTop);

        public void Call() { BeginPCall(); PCall(); EndPCall(); }
        public void Call<T1>(T1 arg1) { BeginPCall(); Push(arg1); PCall(); EndPCall(); }
        public void Call<T1, T2>(T1 arg1, T2 arg2) { BeginPCall(); Push(arg1); Push(arg2); PCall(); EndPCall(); }

        public void Dispose()
        {
            if (reference != 0) state.L?.Unref(LuaRegistry.Index, reference);
            reference = 0;
        }
    }
}
