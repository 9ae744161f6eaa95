/*
 * Passes config lookups by path to the shared ConfigManager, returning either one string or a list
 * of strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameLoader : Singleton<GameLoader>
{
    public ConfigManager ConfigManager = Singleton<ConfigManager>.GetInstance();
    public string LoadFileString(string path) {
        return ConfigManager.GetConfig(path);
    }

    public List<string> LoadFilesString(string path)
    {
        return ConfigManager.GetConfigs(path);
    }
}
