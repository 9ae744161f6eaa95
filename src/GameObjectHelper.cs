using UnityEngine;
using UnityEngine.U2D;

public static class GameObjectHelper
{
    public static GameObject GetObjectInABPaths(string bundlePart, string[] names)
    {
        return GetAssetInABPaths<GameObject>(bundlePart, names);
    }

    public static SpriteAtlas GetTextureInABPaths(string bundlePart, string[] names)
    {
        return GetAssetInABPaths<SpriteAtlas>(bundlePart, names);
    }

    public static Material GetMaterialInABPaths(string bundlePart, string[] names)
    {
        return GetAssetInABPaths<Material>(bundlePart, names);
    }

    /// <summary>
    /// The first of the names that the loaded bundle holds as a T; null when the bundle is not loaded.
    /// </summary>
    public static T GetAssetInABPaths<T>(string bundlePart, string[] names) where T : Object
    {
        AssetBundle bundle = APP.ABResources.GetAssetBundle(bundlePart.StringToAB());
        if (bundle == null)
        {
            return null;
        }
        foreach (string name in names)
        {
            T asset = bundle.LoadAsset<T>(name);
            if (asset != null)
            {
                return asset;
            }
        }
        return null;
    }

    /// <summary>
    /// The object's ReferenceCollector entry for key, null without one.
    /// </summary>
    public static Object Get(GameObject go, string key)
    {
        ReferenceCollector collector = go.GetComponent<ReferenceCollector>();
        return collector == null ? null : collector.Get<Object>(key);
    }
}
