public static class AssetBundleHelper
{
    /// <summary>
    /// Bundle file name of a path: "luas/lua" -> "luas_lua.ab".
    /// </summary>
    public static string StringToAB(this string value)
    {
        return value.ToLower().Replace("/", "_") + ".ab";
    }
}
