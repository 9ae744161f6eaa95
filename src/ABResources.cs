using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Loads asset bundles by file name, the hotfix copy first, then the shipped one; each is loaded once.
/// </summary>
public class ABResources : Singleton<ABResources>
{
    private readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    public void LoadBundle(string fileName)
    {
        if (bundles.ContainsKey(fileName))
        {
            return;
        }
        AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(PathHelper.AppHotfixResPath, fileName));
        if (bundle == null)
        {
            bundle = AssetBundle.LoadFromFile(PathHelper.AppResPath + fileName);
        }
        // A missing bundle is not cached, so GetAssetBundle gives null and a later call tries again.
        if (bundle != null)
        {
            bundles.Add(fileName, bundle);
        }
    }

    public Task LoadBundleAsync(string fileName)
    {
        LoadBundle(fileName);
        return Task.CompletedTask;
    }

    public AssetBundle GetAssetBundle(string fileName)
    {
        bundles.TryGetValue(fileName, out AssetBundle bundle);
        return bundle;
    }

    public void UnloadBundle(string fileName)
    {
        if (bundles.TryGetValue(fileName, out AssetBundle bundle))
        {
            bundle.Unload(true);
            bundles.Remove(fileName);
        }
    }

    public override void Dispose()
    {
        foreach (AssetBundle bundle in bundles.Values)
        {
            bundle.Unload(true);
        }
        bundles.Clear();
        base.Dispose();
    }
}
