/*
 * Platform flags read once at class initialization; IsWinPc holds in both the Windows player and
 * the Windows editor.
 */
using UnityEngine;

public static class Define
{
    public static bool IsEditorMode = Application.isEditor;
    public static bool IsWinPc = Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor;
    public static bool IsAndroid = Application.platform == RuntimePlatform.Android;
    public static bool IsIphone = Application.platform == RuntimePlatform.IPhonePlayer;
}
