// Stand-in for UnityEngine (not the engine): Object with fake null, Destroy, Instantiate (hierarchy clone), FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Object
    {
        static int lastId;
        readonly int id = --lastId;
        internal bool destroyed;

        public virtual string name { get; set; } = "";
        public int GetInstanceID() => id;
        public override string ToString() => destroyed ? "null" : $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => id;

        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            // A Transform is ignored silently here, where Unity logs an error instead of
            // destroying it; other non-component objects are marked destroyed at once, while Unity
            // defers destruction until after the current update loop.
            if (obj is GameObject go) Lifecycle.DestroyTree(go);
            else if (obj is Component c && !(c is Transform)) Lifecycle.DestroyComponent(c);
            else if (!(obj is Component)) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var r = new List<T>();
            foreach (var go in GameObject.scene)
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) r.Add(g);
                foreach (var c in go.comps) if (c is T t) r.Add(t);
            }
            return r.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var t = (original as GameObject ?? (original as Component)?.gameObject)?.transform;
            return Instantiate(original, null, t is null ? null : (t.position, t.rotation));
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, (position, rotation));

        static T Instantiate<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? world) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and components can be cloned here; Unity also instantiates other
            // Objects such as ScriptableObjects.
            var src = original as GameObject ?? (original as Component)?.gameObject ?? throw new NotSupportedException("Instantiate of " + original.GetType());
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            clone.name = src.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (world.HasValue) { clone.transform.position = world.Value.pos; clone.transform.rotation = world.Value.rot; }
            foreach (GameObject g in map.Values.Where(v => v is GameObject)) { g.isAsset = false; GameObject.scene.Add(g); }
            Lifecycle.Refresh(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject o, Dictionary<Object, Object> map)
        {
            var c = new GameObject(o.name, true) { tag = o.tag, layer = o.layer, activeSelf = o.activeSelf };
            map[o] = c; map[o.transform] = c.transform;
            c.transform.CopyLocal(o.transform);
            foreach (var comp in o.comps)
            {
                if (comp is Transform) continue;
                var n = (Component)Activator.CreateInstance(comp.GetType(), true);
                n.go = c; c.comps.Add(n); map[comp] = n;
                if (comp is Behaviour b) ((Behaviour)n).enabled = b.enabled;
            }
            foreach (var ch in o.transform.children) CloneTree(ch.gameObject, map).transform.Attach(c.transform);
            return c;
        }

        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Engine components copy all their state; scripts copy public and [SerializeField] fields of serializable types.
        static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
        {
            for (var t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
                foreach (var f in t.GetFields(Fields))
                    if (engine ? !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f))
                        f.SetValue(d, CopyValue(f.GetValue(s), f.FieldType, map, 0, !engine));
            }
        }

        static bool Serialized(FieldInfo f) => !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType);

        /// <summary>
        /// Wider than Unity's rules: every struct passes here, while Unity needs [Serializable] on
        /// custom structs, and multidimensional arrays and nested arrays or lists pass here though
        /// Unity does not serialize them.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
            (t.IsArray ? Serializable(t.GetElementType()) :
             IsList(t) ? Serializable(t.GetGenericArguments()[0]) :
             t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"));

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // Scripts get Unity's serializer rules: null strings, lists, arrays and serializable classes come back empty.
        static object CopyValue(object v, Type t, Dictionary<Object, Object> map, int depth, bool script)
        {
            if (v == null)
            {
                if (!script || depth >= 10 || typeof(Object).IsAssignableFrom(t) || t.IsInterface) return null;
                if (t == typeof(string)) return "";
                if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
                v = Activator.CreateInstance(t, true);
            }
            switch (v)
            {
                case Object u: return map.TryGetValue(u, out var m) ? m : u;
                case string _: return v;
                case Array a:
                    var e = a.GetType().GetElementType();
                    var na = Array.CreateInstance(e, a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), e, map, depth, script), i);
                    return na;
            }
            t = v.GetType();
            // A struct comes back as is, with all its fields and Object references unchanged;
            // Unity's serializer copies only a struct's serialized fields and points its
            // references at the clones.
            if (t.IsValueType) return v;
            if (IsList(t))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) l.Add(CopyValue(x, t.GetGenericArguments()[0], map, depth, script));
                return l;
            }
            if (depth >= 10 || !Serializable(t)) return v;
            var n = Activator.CreateInstance(t, true);
            for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(n, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, true));
            return n;
        }
    }
}
