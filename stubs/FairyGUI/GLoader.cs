// Stand-in for FairyGUI's loaders, NTexture and UIObjectFactory (not the library): a url that is not "ui://" goes to the virtual LoadExternal.
using System;
using UnityEngine;

namespace FairyGUI
{
    public class NTexture
    {
        public Texture nativeTexture;
        public NTexture(Texture texture) { nativeTexture = texture; }
        public int width => nativeTexture.width;
        public int height => nativeTexture.height;
    }

    // What GLoader and GLoader3D share: setting a url that is not "ui://" calls LoadExternal.
    public abstract class GLoaderBase : GObject
    {
        string _url;
        public string url
        {
            get => _url;
            set
            {
                if (_url == value) return;
                ClearContent();
                _url = value;
                if (!string.IsNullOrEmpty(value) && !value.StartsWith("ui://")) LoadExternal();
            }
        }

        protected abstract void LoadExternal();
        protected abstract void ClearContent();
        public override void Dispose() { ClearContent(); base.Dispose(); }
    }

    public class GLoader : GLoaderBase
    {
        public NTexture texture { get; private set; }

        protected override void LoadExternal()
        {
            Texture2D tex = Resources.Load<Texture2D>(url);
            if (tex != null) onExternalLoadSuccess(new NTexture(tex));
            else onExternalLoadFailed();
        }

        protected virtual void FreeExternal(NTexture texture) { }
        protected void onExternalLoadSuccess(NTexture texture) => this.texture = texture;
        protected void onExternalLoadFailed() => texture = null;

        protected override void ClearContent()
        {
            if (texture != null) FreeExternal(texture);
            texture = null;
        }
    }

    public class GLoader3D : GLoaderBase
    {
        public GameObject wrapTarget { get; private set; }

        protected override void LoadExternal() { }
        protected virtual void FreeExternal() { }
        /// <summary>
        /// In this stub only the target is stored and cloneMaterial, width and height are ignored;
        /// FairyGUI's GLoader3D wraps the object for display and takes the width and height as its
        /// content size.
        /// </summary>
        public void SetWrapTarget(GameObject target, bool cloneMaterial, int width, int height) => wrapTarget = target;

        protected override void ClearContent()
        {
            if (wrapTarget != null) FreeExternal();
            wrapTarget = null;
        }
    }

    public static class UIObjectFactory
    {
        static Type loaderType = typeof(GLoader), loader3DType = typeof(GLoader3D);

        public static void SetLoaderExtension(Type type) => loaderType = type;
        public static void SetLoader3DExtension(Type type) => loader3DType = type;

        // Makes the object for a type name of a package description; loaders are the extension types.
        public static GObject NewObject(string type)
        {
            Type t = type == "GLoader" ? loaderType : type == "GLoader3D" ? loader3DType : typeof(GObject).Assembly.GetType("FairyGUI." + type);
            if (t == null || !typeof(GObject).IsAssignableFrom(t)) throw new ArgumentException("FairyGUI: unknown object type " + type);
            return (GObject)Activator.CreateInstance(t);
        }
    }
}
