using UnityEngine;

public static class PathHelper
{
    /// <summary>
    /// Streaming assets, ending with a separator (callers append file names).
    /// </summary>
    public static string AppResPath => Application.streamingAssetsPath + "/";

    public static string DataPath => Application.dataPath;

    /// <summary>
    /// Downloaded (hotfix) files; they win over the shipped ones.
    /// </summary>
    public static string AppHotfixResPath => Application.persistentDataPath;

    public static string AppResPath4Web => (Application.streamingAssetsPath.Contains("://") ? "" : "file://") + Application.streamingAssetsPath;
}
