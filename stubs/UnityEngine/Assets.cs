// Stand-in for UnityEngine (not the engine): assets, Resources and AssetBundle read from folders (a bundle is a folder named like its file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.U2D;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { bytes = data; }
        public byte[] bytes { get; }
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored in this stub, while Unity uses it as the depth buffer's
        /// bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material() { }
        public Material(Material source) { name = source.name; mainTexture = source.mainTexture; floats = new Dictionary<string, float>(source.floats); }
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, AssetBundle> dirs = new Dictionary<string, AssetBundle>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only Assets/Resources under the working directory is searched here, unlike Unity,
            // which merges every folder named Resources in the project.
            string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!dirs.TryGetValue(dir, out var b)) dirs[dir] = b = AssetBundle.LoadFromFile(dir);
            return b == null ? null : b.LoadAsset(Path.GetFileName(path), systemTypeInstance);
        }
    }

    public class AssetBundle : Object
    {
        string dir;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        readonly Dictionary<string, Object> added = new Dictionary<string, Object>();

        /// <summary>
        /// The path must be a folder here and no bundle file is read, while Unity reads a built
        /// bundle file; both give null when nothing loads.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) =>
            Directory.Exists(path) ? new AssetBundle { dir = path, name = Path.GetFileName(path.TrimEnd('/', '\\')) } : null;

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        // Case-insensitive, with or without extension; each asset loads once.
        public Object LoadAsset(string name, Type type)
        {
            string n = Path.GetFileName(name).ToLowerInvariant();
            if ((added.TryGetValue(n, out var a) || added.TryGetValue(Path.GetFileNameWithoutExtension(n), out a)) && type.IsInstanceOfType(a)) return a;
            var files = Directory.EnumerateFiles(dir).Where(f => Path.GetFileName(f).ToLowerInvariant() == n
                || Path.GetFileNameWithoutExtension(f).ToLowerInvariant() == n).ToList();
            if (files.Count == 0) return null;
            string file = files.FirstOrDefault(f => type.IsAssignableFrom(Natural(f))) ?? files[0];
            Type t = type.IsAssignableFrom(Natural(file)) ? Natural(file) : type;
            // A component type gives null here, unlike Unity, where loading a component type from
            // a prefab returns that component of the prefab's root.
            if (t.IsAbstract || t == typeof(Object) || t == typeof(Component) || typeof(Component).IsAssignableFrom(t)) return null;
            string key = file + "|" + t.FullName;
            if (!loaded.TryGetValue(key, out var asset) || asset == null) loaded[key] = asset = Make(file, t);
            return asset;
        }

        static Type Natural(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".spriteatlas": return typeof(SpriteAtlas);
                case ".mat": return typeof(Material);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".png": case ".jpg": case ".jpeg": case ".tga": return typeof(Texture2D);
                default: return typeof(TextAsset);
            }
        }

        static Object Make(string file, Type t)
        {
            string n = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (t == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file)) { name = n };
            if (t == typeof(GameObject))
            {
                var go = new GameObject(n, true);
                if (ext == ".prefab")
                    foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
                    {
                        var ct = ComponentType(line);
                        if (ct == null) Debug.LogWarning($"{file}: unknown component type {line}");
                        else if (ct != typeof(Transform)) go.AddComponent(ct);
                    }
                return go;
            }
            var o = (Object)Activator.CreateInstance(t, true);
            o.name = n;
            if (o is SpriteAtlas atlas && ext == ".spriteatlas")
                atlas.names = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            return o;
        }

        static Dictionary<string, Type> types;
        static Type ComponentType(string name)
        {
            if (types == null)
            {
                types = new Dictionary<string, Type>();
                var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm => { try { return asm.GetTypes(); } catch { return Type.EmptyTypes; } })
                    .Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract).ToList();
                foreach (var x in all) types[x.FullName] = x;
                foreach (var x in all) types.TryAdd(x.Name, x);
            }
            return types.TryGetValue(name, out var t) || types.TryGetValue("UnityEngine." + name, out t) ? t : null;
        }

        // Stand-in extra (tests): hands the bundle a prefab built in code, taken out of the scene.
        public void AddAsset(string name, Object asset)
        {
            if (asset is GameObject go) MakeAsset(go);
            added[name.ToLowerInvariant()] = asset;
        }
        static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            GameObject.scene.Remove(go);
            foreach (Transform ch in go.transform) MakeAsset(ch.gameObject);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in loaded.Values) Destroy(o);
            loaded.Clear();
            destroyed = true;
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        internal string[] names = new string[0];
        public Sprite GetSprite(string name) => names.Contains(name) ? new Sprite { name = name } : null;
    }
}
