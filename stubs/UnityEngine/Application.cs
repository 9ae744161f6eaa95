// Stand-in for UnityEngine (not the engine): Application paths and log event, Debug to the console, GUI that draws nothing.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath => Directory.GetCurrentDirectory() + "/Assets";
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static string persistentDataPath => Directory.GetCurrentDirectory() + "/PersistentData";
        /// <summary>
        /// Always false in this stub, unlike Unity, where it is true when running inside the
        /// Editor.
        /// </summary>
        public static bool isEditor => false;
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "");
        public static void LogError(object message) => Write(message, LogType.Error, "");
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(stackTrace.Length > 0 ? text + "\n" + stackTrace : text);
            Application.Log(text, stackTrace, type);
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub, unlike Unity's GUI.Label, which draws the text in the
        /// rectangle.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    public class WaitForEndOfFrame { }
}
