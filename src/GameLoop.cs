using System;

/// <summary>
/// Unity lifecycle events of GameInit, handed on to plain C# objects.
/// </summary>
public static class GameLoop
{
    public static Action onStart;
    public static Action onUpdate;
    public static Action onEnable;
    public static Action onDisable;
    public static Action onLateUpdate;
    public static Action onFixedUpdate;
    public static Action onDestroy;
    public static Action onApplicationQuit;
    public static Action<bool> onApplicationPause;
    public static Action<bool> onApplicationFocus;
}
