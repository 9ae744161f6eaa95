/*
 * Checks where ConfigManager reads its config texts from: a plain Config folder when the Windows
 * PC flag is set, a password zip in the hotfix folder, or a zip under the app resource path, plus
 * lookups through the booted singleton and GameLoader. The tests write into shared folders and a
 * static flag, and each one restores them in a finally block. Later tests depend on that restore,
 * because the shipped cfg.zip and the boot object outlive a single test.
 */
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// The folder key lists one entry with its folder prefix and one bare name, and the tests
    /// expect both entries to give their file's text in list order.
    /// </summary>
    const string List = "{\"Cfg/\":[\"Cfg/a.json\",\"b.json\"]}";

    // A cfg.zip with the password that ConfigManager passes.
    static void Zip(string path, params string[] nameText)
    {
        using var zip = new ZipOutputStream(File.Create(path)) { Password = "CONFIG_ZIP_PASSWORD" };
        // The arguments are read in pairs (entry name, then text), so an odd count would index
        // past the end.
        for (int i = 0; i < nameText.Length; i += 2)
        {
            zip.PutNextEntry(new ZipEntry(nameText[i]));
            byte[] b = Encoding.UTF8.GetBytes(nameText[i + 1]);
            zip.Write(b, 0, b.Length);
        }
    }

    [Fact]
    public void WindowsPcReadsTheConfigFolder()
    {
        string dir = PathHelper.AppResPath + "Config/";
        Directory.CreateDirectory(dir);
        File.WriteAllText(dir + "file_list.json", "{\"Config/\":[\"Config/a.json\",\"b.json\"]}");
        File.WriteAllText(dir + "a.json", "A");
        File.WriteAllText(dir + "b.json", "B");
        // The static flag is saved here and put back in finally, so later tests still see the real
        // platform.
        bool winPc = Define.IsWinPc;
        Define.IsWinPc = true;
        var cm = new ConfigManager();
        try { cm.StartLoadConfigZip(); }
        finally { Define.IsWinPc = winPc; Directory.Delete(dir, true); }
        Assert.True(cm.isDone);
        Assert.Equal(new[] { "A", "B" }, cm.GetConfigs("Config/"));
    }

    [Fact]
    public void HotfixZipWinsAndReplacesTheConfig()
    {
        var cm = new ConfigManager();
        cm.StartLoadConfigZip();
        Assert.NotNull(cm.GetConfigs("Config/"));
        Directory.CreateDirectory(PathHelper.AppHotfixResPath);
        string zip = Path.Combine(PathHelper.AppHotfixResPath, "cfg.zip");
        Zip(zip, "file_list.json", List, "Cfg/a.json", "A", "Cfg/b.json", "B");
        // The flag is cleared so that the isDone check below can only pass if the second load
        // completes.
        cm.isDone = false;
        try { cm.StartLoadConfigZip(); }
        finally
        {
            File.Delete(zip);
            // The hotfix folder is removed only when empty, so nothing else placed there is lost.
            if (Directory.GetFileSystemEntries(PathHelper.AppHotfixResPath).Length == 0) Directory.Delete(PathHelper.AppHotfixResPath);
        }
        Assert.True(cm.isDone);
        Assert.Equal(new[] { "A", "B" }, cm.GetConfigs("Cfg/"));
        // The old folder key is gone, so a zip load replaces the whole set of configs rather than
        // merging with it.
        Assert.Null(cm.GetConfigs("Config/"));
    }

    [Fact]
    public void DownloadsFromStreamingAssetsAndFailsQuietlyWithoutFile()
    {
        string zip = PathHelper.AppResPath + "cfg.zip";
        // The shipped zip is moved aside so the first manager finds no file, and finally moves it
        // back for the tests that follow.
        File.Move(zip, zip + ".shipped");
        var none = new ConfigManager();
        var cm = new ConfigManager();
        try
        {
            none.StartLoadConfigZip();
            Zip(zip, "file_list.json", List, "Cfg/a.json", "A", "Cfg/b.json", "B");
            cm.StartLoadConfigZip();
        }
        finally
        {
            File.Delete(zip);
            File.Move(zip + ".shipped", zip);
        }
        // A missing zip leaves isDone false and no configs, without throwing out of
        // StartLoadConfigZip.
        Assert.False(none.isDone);
        Assert.Null(none.GetConfigs("Cfg/"));
        Assert.True(cm.isDone);
        Assert.Equal(new[] { "A", "B" }, cm.GetConfigs("Cfg/"));
    }

    [Fact]
    public void LookupsThroughConfigManagerAndGameLoader()
    {
        // Boot runs only once per process, so the singleton here holds the shipped config,
        // including game.json.
        Host.Boot();
        ConfigManager cm = ConfigManager.GetInstance();
        GameLoader loader = GameLoader.GetInstance();
        const string game = "{\"name\":\"pool\",\"version\":1}";
        Assert.Same(cm, loader.ConfigManager);
        Assert.Equal(game, cm.GetConfig("Config/game.json"));
        Assert.Equal(new[] { game }, cm.GetConfigs("Config/"));
        Assert.Equal(game, loader.LoadFileString("Config/game.json"));
        Assert.Equal(new[] { game }, loader.LoadFilesString("Config/"));
        // An unknown file, or an unknown folder in either lookup, gives null.
        Assert.Null(loader.LoadFileString("Config/nope.json"));
        Assert.Null(loader.LoadFileString("Nope/game.json"));
        Assert.Null(loader.LoadFilesString("Nope/"));
    }
}
