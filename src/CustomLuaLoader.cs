using System.Text;
using LuaInterface;

/// <summary>
/// Lua loader for player builds: `require` reads the scripts from the loaded luas_lua.ab bundle.
/// </summary>
public class CustomLuaLoader : LuaFileUtils
{
    public override byte[] ReadFile(string fileName)
    {
        string text = Singleton<MiddleApi>.GetInstance().getFileDataFromScript(fileName.EndsWith(".lua") ? fileName : fileName + ".lua");
        return text == null ? null : Encoding.UTF8.GetBytes(text);
    }
}
