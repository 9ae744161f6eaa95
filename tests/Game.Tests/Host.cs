using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's part in tests, as the start (example/) does it: the boot object "GameLoader" with GameInit
// and DebugGUI, frames run by the stand-in engine.
public static class Host
{
    public static readonly List<string> Log = new List<string>();
    static GameObject loader;

    static Host()
    {
        Application.logMessageReceived += (msg, stack, type) => Log.Add(msg);
    }

    // Boots the game once per process; later calls reuse it.
    public static GameObject Boot()
    {
        if (!loader)
        {
            loader = new GameObject("GameLoader");
            loader.AddComponent<GameInit>();
            loader.AddComponent<DebugGUI>();
            Frames(2);
        }
        return loader;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.RunFrame();
        }
    }

    // Hands a loaded bundle a prefab built in code, as the engine's asset database would.
    public static GameObject Prefab(string bundle, string name, params System.Type[] components)
    {
        System.IO.Directory.CreateDirectory(Application.streamingAssetsPath + "/" + bundle);
        APP.ABResources.LoadBundle(bundle);
        var go = new GameObject(name);
        foreach (var c in components)
        {
            go.AddComponent(c);
        }
        APP.ABResources.GetAssetBundle(bundle).AddAsset(name, go);
        return go;
    }
}
