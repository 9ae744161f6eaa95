// Stand-in for FairyGUI's display objects (not the library): GObject tree with positions, sizes and scales, GComponent, GList, GRoot and the simple widgets.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        public string name = "";
        public float x, y, width, height, scaleX = 1, scaleY = 1;
        public bool visible = true;
        public GComponent parent { get; internal set; }

        public Vector3 position { get => new Vector3(x, y, 0); set { x = value.x; y = value.y; } }
        public GComponent asCom => this as GComponent;
        public GProgressBar asProgress => this as GProgressBar;
        public GTextField asTextField => this as GTextField;
        public GLoader asLoader => this as GLoader;

        public void SetSize(float w, float h) { width = w; height = h; }

        /// <summary>
        /// Only position and scale are applied here, through each parent in turn; FairyGUI's
        /// version goes through the display objects, so pivot and rotation also count and the
        /// result is in screen coordinates.
        /// </summary>
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            Vector2 p = new Vector2(x + pt.x * scaleX, y + pt.y * scaleY);
            return parent != null ? parent.LocalToGlobal(p) : p;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            Vector2 p = parent != null ? parent.GlobalToLocal(pt) : pt;
            return new Vector2((p.x - x) / scaleX, (p.y - y) / scaleY);
        }

        public Vector2 LocalToRoot(Vector2 pt, GRoot r) => (r ?? GRoot.inst).GlobalToLocal(LocalToGlobal(pt));
        public Vector2 RootToLocal(Vector2 pt, GRoot r) => GlobalToLocal((r ?? GRoot.inst).LocalToGlobal(pt));

        public void RemoveFromParent() => parent?.RemoveChild(this);
        public virtual void Dispose() => RemoveFromParent();
    }

    public class GComponent : GObject
    {
        readonly List<GObject> children = new List<GObject>();
        public ScrollPane scrollPane { get; protected set; }

        public GObject AddChild(GObject child)
        {
            child.RemoveFromParent();
            children.Add(child);
            child.parent = this;
            return child;
        }

        public GObject RemoveChild(GObject child)
        {
            if (children.Remove(child)) child.parent = null;
            return child;
        }

        public GObject GetChild(string name) => children.Find(c => c.name == name);
        /// <summary>
        /// An index out of range gives null in this stub, unlike FairyGUI, which throws.
        /// </summary>
        public GObject GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public override void Dispose()
        {
            foreach (GObject c in children.ToArray()) c.Dispose();
            base.Dispose();
        }
    }

    public class GRoot : GComponent
    {
        static GRoot _inst;
        public static GRoot inst => _inst ??= new GRoot { name = "GRoot" };
    }

    public class ScrollPane
    {
        public float posX, posY;
    }

    public enum ListLayoutType { SingleColumn, SingleRow }

    public class GList : GComponent
    {
        public ListLayoutType layout;
        public int lineGap, columnGap;
        public GList() { scrollPane = new ScrollPane(); }
    }

    // Holds the texture drawn in it (RenderBowlingImage shows its render texture here).
    public class GGraph : GObject
    {
        public NTexture texture;
    }

    public class GProgressBar : GObject
    {
        public double value, max = 100;
    }

    public class GTextField : GObject
    {
        public string text = "";
    }
}
