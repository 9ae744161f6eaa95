// Stand-in for ToLua's LuaInterface (not ToLua): LuaClient host behaviour, script loaders and a cjson library.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public class LuaFileUtils
    {
        public static LuaFileUtils Instance { get; private set; }
        readonly List<string> searchPaths = new List<string>();

        public LuaFileUtils() { Instance = this; }

        public void AddSearchPath(string path) { if (!searchPaths.Contains(path)) searchPaths.Add(path); }

        // Tries each search pattern with '?' replaced by the name (without ".lua").
        public virtual byte[] ReadFile(string fileName)
        {
            string name = fileName.EndsWith(".lua") ? fileName[..^4] : fileName;
            foreach (string p in searchPaths)
            {
                string path = p.Replace("?", name);
                if (File.Exists(path)) return File.ReadAllBytes(path);
            }
            return null;
        }
    }

    public class LuaResLoader : LuaFileUtils
    {
        public override byte[] ReadFile(string fileName) => base.ReadFile(fileName) ?? Resources.Load<TextAsset>(fileName)?.bytes;
    }

    public class LuaClient : MonoBehaviour
    {
        protected LuaState luaState;

        protected virtual LuaFileUtils InitLoader() => new LuaResLoader();
        // The standard libraries are opened by LuaState; no extra native libraries here.
        protected virtual void OpenLibs() { }
        protected virtual void Bind() => LuaBinder.Bind(luaState);
        /// <summary>
        /// Only the state is started here; ToLua's LuaClient also starts its looper and runs the
        /// Main function of Main.lua at this point.
        /// </summary>
        protected virtual void OnLoadFinished() => luaState.Start();

        protected virtual void Awake()
        {
            InitLoader();
            luaState = new LuaState();
            OpenLibs();
            luaState.LuaSetTop(0);
            Bind();
            OnLoadFinished();
        }

        // `cjson` global and package.loaded["cjson"], with encode and decode.
        protected void OpenCJson()
        {
            Lua l = luaState.L;
            l.NewTable();
            luaState.PushCS(CJson.Encode);
            l.SetField(-2, "encode");
            luaState.PushCS(CJson.Decode);
            l.SetField(-2, "decode");
            l.GetGlobal("package");
            l.GetField(-1, "loaded");
            l.PushCopy(-3);
            l.SetField(-2, "cjson");
            l.Pop(2);
            l.SetGlobal("cjson");
        }

        protected void OnDestroy() => CloseState();
        protected void OnApplicationQuit() => CloseState();

        void CloseState()
        {
            luaState?.Dispose();
            luaState = null;
        }
    }

    static class CJson
    {
        static readonly JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static int Encode(IntPtr L)
        {
            try
            {
                Lua l = Lua.FromIntPtr(L);
                var stream = new MemoryStream();
                using (var w = new Utf8JsonWriter(stream, options)) Write(l, 1, w, 0);
                l.PushBuffer(stream.ToArray());
                return 1;
            }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }

        public static int Decode(IntPtr L)
        {
            try
            {
                Lua l = Lua.FromIntPtr(L);
                using (JsonDocument doc = JsonDocument.Parse(ToLua.CheckString(L, 1))) Push(l, doc.RootElement);
                return 1;
            }
            catch (Exception e) { return LuaDLL.toluaL_exception(L, e); }
        }

        // A table whose keys are exactly 1..n (n > 0) is an array, any other table an object.
        static void Write(Lua l, int idx, Utf8JsonWriter w, int depth)
        {
            LuaType type = l.Type(idx);
            switch (type)
            {
                case LuaType.None:
                case LuaType.Nil: w.WriteNullValue(); return;
                case LuaType.Boolean: w.WriteBooleanValue(l.ToBoolean(idx)); return;
                case LuaType.Number: if (l.IsInteger(idx)) w.WriteNumberValue(l.ToInteger(idx)); else w.WriteNumberValue(l.ToNumber(idx)); return;
                case LuaType.String: w.WriteStringValue(l.ToString(idx, false)); return;
                case LuaType.Table when depth < 1000 && l.CheckStack(3): break;
                case LuaType.Table: throw new LuaException("Cannot serialise, excessive nesting (" + depth + ")");
                default: throw new LuaException("Cannot serialise " + l.TypeName(type) + ": type not supported");
            }
            idx = l.AbsIndex(idx);
            long count = 0, max = 0;
            bool array = true;
            l.PushNil();
            while (l.Next(idx))
            {
                l.Pop(1);
                count++;
                if (l.IsInteger(-1) && l.ToInteger(-1) > 0) max = Math.Max(max, l.ToInteger(-1)); else array = false;
            }
            // A table with holes, such as keys 1 and 3 (count 2, max 3), is written here as an
            // object {"1":..,"3":..}; lua-cjson by default writes a short sparse array like this
            // as an array with null in the gap.
            if (array && count > 0 && max == count)
            {
                w.WriteStartArray();
                for (long i = 1; i <= max; i++) { l.RawGetInteger(idx, i); Write(l, -1, w, depth + 1); l.Pop(1); }
                w.WriteEndArray();
                return;
            }
            w.WriteStartObject();
            l.PushNil();
            while (l.Next(idx))
            {
                w.WritePropertyName(l.Type(-2) == LuaType.String ? l.ToString(-2, false)
                    : l.IsInteger(-2) ? l.ToInteger(-2).ToString(CultureInfo.InvariantCulture)
                    : l.Type(-2) == LuaType.Number ? l.ToNumber(-2).ToString("R", CultureInfo.InvariantCulture)
                    : throw new LuaException("table key must be a number or string"));
                Write(l, -1, w, depth + 1);
                l.Pop(1);
            }
            w.WriteEndObject();
        }

        static void Push(Lua l, JsonElement e)
        {
            l.CheckStack(3);
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    l.NewTable();
                    foreach (JsonProperty p in e.EnumerateObject()) { Push(l, p.Value); l.SetField(-2, p.Name); }
                    break;
                case JsonValueKind.Array:
                    l.NewTable();
                    int i = 0;
                    foreach (JsonElement v in e.EnumerateArray()) { Push(l, v); l.RawSetInteger(-2, ++i); }
                    break;
                case JsonValueKind.String: l.PushString(e.GetString()); break;
                case JsonValueKind.Number: if (e.TryGetInt64(out long n)) l.PushInteger(n); else l.PushNumber(e.GetDouble()); break;
                case JsonValueKind.True: l.PushBoolean(true); break;
                case JsonValueKind.False: l.PushBoolean(false); break;
                // JSON null becomes nil here, unlike lua-cjson, which returns its cjson.null
                // value, so null members disappear from decoded tables and null array items leave
                // holes.
                default: l.PushNil(); break;
            }
        }
    }
}
