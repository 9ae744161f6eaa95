public static class StringHelper
{
    /// <summary>
    /// Bundle part of an asset path: "Line/Line_0" -> "Line".
    /// </summary>
    public static string GetSplitAB(string path)
    {
        return path.Substring(0, path.LastIndexOf('/'));
    }

    /// <summary>
    /// Asset names of an asset path: "Line/Line_0" -> {"Line_0"}.
    /// </summary>
    public static string[] StringToSplit(string path)
    {
        return new[] { path.Substring(path.LastIndexOf('/') + 1) };
    }
}
