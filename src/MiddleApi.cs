using UnityEngine;

public class MiddleApi : Singleton<MiddleApi>
{
    /// <summary>
    /// The script's text from the loaded lua bundle, null when the bundle or the script is missing.
    /// </summary>
    public string getFileDataFromScript(string script)
    {
        AssetBundle bundle = APP.ABResources.GetAssetBundle("luas_lua.ab");
        TextAsset asset = bundle == null ? null : bundle.LoadAsset<TextAsset>(script);
        return asset == null ? null : asset.text;
    }
}
