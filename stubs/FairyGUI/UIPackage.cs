// Stand-in for FairyGUI's UIPackage and UIPanel (not the library): a package description is text, the first line its name, each further line a component: `<component> <child>:<Type>[@x,y,w,h] ...`.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
        readonly Dictionary<string, string[]> components = new Dictionary<string, string[]>();
        public string name;

        // A path under "Assets/" is read from the project folder, any other from Resources.
        public static UIPackage AddPackage(string assetPath)
        {
            string text;
            if (assetPath.StartsWith("Assets/"))
            {
                string file = Path.Combine(Directory.GetCurrentDirectory(), assetPath + "_fui.bytes");
                text = File.Exists(file) ? File.ReadAllText(file) : null;
            }
            else
            {
                TextAsset asset = Resources.Load<TextAsset>(assetPath + "_fui");
                text = asset != null ? asset.text : null;
            }
            return Add(text, assetPath);
        }

        public static UIPackage AddPackage(AssetBundle desc) => AddPackage(desc, desc);

        // The description is the desc bundle's asset named like the bundle ("<name>_fui.ab" holds "<name>_fui").
        public static UIPackage AddPackage(AssetBundle desc, AssetBundle res)
        {
            TextAsset asset = desc.LoadAsset<TextAsset>(Path.GetFileNameWithoutExtension(desc.name));
            return Add(asset != null ? asset.text : null, desc.name);
        }

        static UIPackage Add(string text, string source)
        {
            if (text == null) throw new Exception("FairyGUI: Cannot load ui package in '" + source + "'");
            string[] lines = text.Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (packages.TryGetValue(lines[0], out UIPackage old)) return old;
            UIPackage pkg = new UIPackage { name = lines[0] };
            for (int i = 1; i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                pkg.components[parts[0]] = parts[1..];
            }
            packages[pkg.name] = pkg;
            return pkg;
        }

        public static UIPackage GetByName(string name) => packages.TryGetValue(name, out UIPackage pkg) ? pkg : null;

        /// <summary>
        /// A name that was never added is silently ignored here, unlike FairyGUI, which throws;
        /// FairyGUI also unloads the package's resources, which this stub does not.
        /// </summary>
        public static void RemovePackage(string name) => packages.Remove(name);

        public static GObject CreateObject(string pkgName, string resName) => GetByName(pkgName)?.CreateObject(resName);

        public GObject CreateObject(string resName)
        {
            if (!components.TryGetValue(resName, out string[] items)) return null;
            GComponent com = new GComponent { name = resName };
            foreach (string item in items)
            {
                string[] p = item.Split(':', '@');
                GObject child = components.ContainsKey(p[1]) ? CreateObject(p[1]) : UIObjectFactory.NewObject(p[1]);
                child.name = p[0];
                if (p.Length > 2)
                {
                    float[] g = Array.ConvertAll(p[2].Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                    child.x = g[0];
                    child.y = g[1];
                    child.SetSize(g[2], g[3]);
                }
                com.AddChild(child);
            }
            return com;
        }
    }

    public enum FitScreen { None, FitSize }

    public class UIPanel : MonoBehaviour
    {
        public string packageName;
        public string componentName;
        public FitScreen fitScreen;
        public GComponent ui;

        /// <summary>
        /// Nothing in this stub calls CreateUI, and the ui goes under GRoot.inst; FairyGUI's
        /// UIPanel creates its ui itself on Start and puts it in the panel's own container.
        /// </summary>
        public void CreateUI()
        {
            ui?.Dispose();
            ui = UIPackage.CreateObject(packageName, componentName)?.asCom;
            if (ui == null)
            {
                Debug.LogError("FairyGUI: no component '" + componentName + "' in package '" + packageName + "'");
                return;
            }
            GRoot.inst.AddChild(ui);
            if (fitScreen == FitScreen.FitSize) ui.SetSize(Screen.width / GRoot.inst.scaleX, Screen.height / GRoot.inst.scaleY);
        }

        void OnEnable() { if (ui != null) ui.visible = true; }
        void OnDisable() { if (ui != null) ui.visible = false; }
        void OnDestroy() => ui?.Dispose();
    }
}
