using FairyGUI;
using UnityEngine;

// FairyGUI 3D loader whose url "Bundle/asset" names a model prefab in an asset bundle; it shows an instance of it.
public class LoaderFromAB3D : GLoader3D
{
    protected override void LoadExternal()
    {
        string bundle = StringHelper.GetSplitAB(url);
        APP.ABResources.LoadBundle(bundle.StringToAB());
        GameObject prefab = GameObjectHelper.GetObjectInABPaths(bundle, StringHelper.StringToSplit(url));
        if (prefab == null)
        {
            Debug.LogWarning($"LoaderFromAB3D: {url} 为空");
            return;
        }
        SetWrapTarget(Object.Instantiate(prefab), false, (int)width, (int)height);
    }

    // The model instance belongs to the loader and goes with its content.
    protected override void FreeExternal()
    {
        Object.Destroy(wrapTarget);
    }
}
