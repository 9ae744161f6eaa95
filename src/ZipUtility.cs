/*
 * Reads a password-protected zip through SharpZipLib. A JSON list entry names the files to read
 * under each directory prefix. Each file is read as text into a nested dictionary, keyed first by
 * prefix and then by file name.
 */
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

public static class ZipUtility
{
    /// <summary>
    /// Reads listName (directory prefix -> file paths) from the password zip and returns
    /// prefix -> (file name -> text); each file is the entry prefix + file name.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> UnzipConfigFile(Stream stream, string listName, string password)
    {
        var configs = new Dictionary<string, Dictionary<string, string>>();
        using (ZipFile zip = new ZipFile(stream))
        {
            zip.Password = password;
            var fileList = JsonHelper.FromJson<Dictionary<string, string[]>>(ReadEntry(zip, listName));
            foreach (var i in fileList)
            {
                if (!configs.TryGetValue(i.Key, out Dictionary<string, string> files))
                {
                    files = new Dictionary<string, string>();
                    configs.Add(i.Key, files);
                }
                foreach (var file in i.Value)
                {
                    // Only the file-name part of each listed path is used. A prefix "Config/" with
                    // the listed path "a/b/item.json" reads entry "Config/item.json" and stores it
                    // under "item.json". When two listed paths share a name under one prefix, the
                    // last one read wins.
                    files[Path.GetFileName(file)] = ReadEntry(zip, i.Key + Path.GetFileName(file));
                }
            }
        }
        return configs;
    }

    private static string ReadEntry(ZipFile zip, string name)
    {
        using (StreamReader reader = new StreamReader(zip.GetInputStream(zip.GetEntry(name))))
        {
            return reader.ReadToEnd();
        }
    }
}
