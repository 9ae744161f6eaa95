// Stand-in for UnityEngine (not the engine): AsyncOperation and SceneManager (a scene load destroys the roots not kept by DontDestroyOnLoad).
using System;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation
    {
        Action<AsyncOperation> done;
        internal Action activate;
        bool allow = true;

        public float progress { get; internal set; }
        public bool isDone { get; private set; }

        // A handler added after completion runs at once.
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else done += value; }
            remove { done -= value; }
        }

        public bool allowSceneActivation
        {
            get => allow;
            set
            {
                allow = value;
                if (!value || activate == null) return;
                var a = activate;
                activate = null;
                a();
                Complete();
            }
        }

        internal void Complete()
        {
            if (isDone) return;
            progress = 1f;
            isDone = true;
            done?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            foreach (var g in GameObject.scene.Where(g => g.transform.parent is null && !g.dontDestroy).ToArray()) Object.Destroy(g);
        }

        // Waits at progress 0.9 until activation is allowed (checked each frame), then loads.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { progress = 0.9f, activate = () => LoadScene(sceneName) };
            EngineHost.pending.Add(op);
            return op;
        }
    }
}
