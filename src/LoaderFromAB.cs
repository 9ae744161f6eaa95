using FairyGUI;
using UnityEngine;

// FairyGUI loader whose url "Bundle/asset" names a texture in an asset bundle.
public class LoaderFromAB : GLoader
{
    protected override void LoadExternal()
    {
        string bundle = StringHelper.GetSplitAB(url);
        APP.ABResources.LoadBundle(bundle.StringToAB());
        Texture2D tex = GameObjectHelper.GetAssetInABPaths<Texture2D>(bundle, StringHelper.StringToSplit(url));
        if (tex != null)
        {
            onExternalLoadSuccess(new NTexture(tex));
        }
        else
        {
            Debug.LogWarning($"LoaderFromAB: {url} 为空");
            onExternalLoadFailed();
        }
    }

    // Bundles stay loaded in ABResources, so there is nothing to free here.
    protected override void FreeExternal(NTexture texture)
    {
    }
}
