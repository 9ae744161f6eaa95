/*
 * Loads text configuration files into a table keyed by directory and then file name, and serves
 * them as single strings or per-directory lists. StartLoadConfigZip chooses the source. On Windows
 * PC it reads loose files listed in file_list.json; otherwise it reads a local cfg.zip or
 * downloads one and unpacks it through ZipUtility. isDone turns true once data is in place, and
 * because the start method is async void, that flag is the only completion signal it gives.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

public class ConfigManager : Singleton<ConfigManager>
{
    private Dictionary<string, Dictionary<string, string>> configList = new Dictionary<string, Dictionary<string, string>>();
    private MemoryStream ConfigZip;

    public bool isDone = false;

    /// <summary>
    /// 开启配置加载
    /// </summary>
    public async void StartLoadConfigZip()
    {
        isDone = false;

        if (Define.IsWinPc)
        {
            LoadConfigString();
            isDone = true;
        }
        else
        {
            await LoadConfigZip();
        }
    }

    /// <summary>
    /// 加载本地配置文件
    /// </summary>
    private void LoadConfigString()
    {
        string uri = PathHelper.AppResPath;
        if (Define.IsEditorMode)
        {
            uri = Path.Combine(PathHelper.DataPath, "Logic/");
        }
        string path = Path.Combine(uri, "Config/file_list.json");
        var jsonDict = JsonHelper.FromJson<Dictionary<string, string[]>>(File.ReadAllText(path));
        foreach (var i in jsonDict)
        {
            foreach (var file in i.Value)
            {
                // Files are grouped under their list key, and a repeated file name within a group
                // overwrites the earlier text. The read path joins uri, key and file name by plain
                // concatenation, so the key itself must supply any separator.
                if (configList.ContainsKey(i.Key))
                {
                    configList[i.Key][Path.GetFileName(file)] = File.ReadAllText(uri + i.Key + Path.GetFileName(file));
                }
                else
                {
                    Dictionary<string, string> tempList = new Dictionary<string, string>();
                    tempList.Add(Path.GetFileName(file), File.ReadAllText(uri + i.Key + Path.GetFileName(file)));
                    configList.Add(i.Key, tempList);
                }
            }
        }
    }

    /// <summary>
    /// 加载服务器资源 cfg.zip
    /// </summary>
    /// <returns></returns>
    public async Task LoadConfigZip()
    {
        string localCustomUri = Path.Combine(PathHelper.AppHotfixResPath, "cfg.zip");
        if (File.Exists(localCustomUri))
        {
            // A local cfg.zip takes priority: once ConfigZip is set, the download below is
            // skipped.
            ConfigZip = new MemoryStream(File.ReadAllBytes(localCustomUri));
            isDone = true;
            GetFileList();
        }

        if (ConfigZip == null)
        {
            using (UnityWebRequestAsync request = new UnityWebRequestAsync())
            {
                string uri = Path.Combine(PathHelper.AppResPath4Web, "cfg.zip");
                // The returned string is treated as error text. Only a null or blank result uses
                // the downloaded bytes; otherwise ConfigZip stays null and isDone stays false.
                if (string.IsNullOrWhiteSpace(await request.DownloadAsync(uri)))
                {
                    ConfigZip = new MemoryStream(request.Request.downloadHandler.data);
                    isDone = true;
                    GetFileList();
                }
            }
        }
    }

    /// <summary>
    /// 读取列表
    /// </summary>
    private void GetFileList()
    {
        // Replaces the whole table with what the archive yields, given the list file name and a
        // password string.
        configList = ZipUtility.UnzipConfigFile(ConfigZip, "file_list.json", "CONFIG_ZIP_PASSWORD");
    }

    /// <summary>
    /// 获取某个目录下的所有配置
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public List<string> GetConfigs(string path)
    {
        // Returns the directory's texts in dictionary order, or null for an unknown directory.
        if (configList.ContainsKey(path))
        {
            List<string> tempList = new List<string>();
            foreach (var i in configList[path].Values)
            {
                tempList.Add(i);
            }

            return tempList;
        }

        return null;
    }

    /// <summary>
    /// 获取某个配置
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public string GetConfig(string path)
    {
        // Splits off the directory by removing the file name. For example, "Item/weapon.json"
        // gives directory "Item/" and name "weapon.json". Both must match stored keys exactly,
        // including the trailing slash, or null is returned.
        string firstPath = path.Replace(Path.GetFileName(path), "");
        if (configList.ContainsKey(firstPath))
        {
            foreach (var i in configList)
            {
                if (firstPath == i.Key)
                {
                    foreach (var one in i.Value)
                    {
                        if (one.Key == Path.GetFileName(path))
                        {
                            return one.Value;
                        }
                    }
                }
            }
        }

        return null;
    }
}
