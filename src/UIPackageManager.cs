/*
 * Loads FairyGUI packages by name and records them in packages, so each is added once. AddPackage
 * chooses the source from resType and editor mode: raw files under Assets/Bundles/FUI, a FairyGUI
 * path for "res", or a pair of asset bundles, namely a description bundle with a _fui suffix plus
 * a resource bundle. AddPackageAsync does the editor or bundle load with awaited bundle loading.
 * RemovePackage undoes either, removing the package from FairyGUI and unloading its bundles
 * outside the editor.
 */
using FairyGUI;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UIPackge管理器，所有的UIPackge都会被管理。
/// </summary>
public class UIPackageManager : Singleton<UIPackageManager>
{
    /// <summary>
    /// 已经加载的UIPackage
    /// </summary>
    private readonly Dictionary<string, UIPackage> packages = new Dictionary<string, UIPackage>();
    public const string FUI_PACKAGE_DIR = "Assets/Bundles/FUI";//AssetBundle包中FUI的加载路径
    public const string FUI_RES_DIR = "FairyGUI";//资源中FUI资源的加载路径

    /// <summary>
    /// 添加UIPackage
    /// </summary>
    /// <param name="type">FUI类型</param>
    public void AddPackage(string type, string resType = "ab")
    {
        // A null or empty resType falls back to the default "ab".
        if (string.IsNullOrEmpty(resType))
        {
            resType = "ab";
        }

        // An already recorded type returns at once, whatever resType is asked for now.
        if (packages.TryGetValue(type, out UIPackage package))
        {
            return;
        }

        // In the editor, "ab" loads the raw package from the Assets folder instead of bundles. A
        // resType other than "ab" or "res" matches no branch and loads nothing.
        if (Define.IsEditorMode && resType == "ab")
        {
            // 加载Assets原始资源
            string filePath = $"{FUI_PACKAGE_DIR}/{type}";
            UIPackage uiPackage = UIPackage.AddPackage($"{filePath}");
            if (!packages.ContainsKey(type))
            {
                packages.Add(type, uiPackage);
            }
        }
        else if (resType == "res")
        {
            UIPackage uiPackage = UIPackage.AddPackage($"{FUI_RES_DIR}/{type}");
            if (!packages.ContainsKey(type))
            {
                packages.Add(type, uiPackage);
            }
        }
        else if (resType == "ab")
        {
            // 加载AB包资源
            string uiBundleDesName = $"{type}_fui".StringToAB();
            string uiBundleResName = $"{type}".StringToAB();
            ABResources resourcesComponent = APP.ABResources;
            // Both bundles are loaded before GetAssetBundle fetches them.
            resourcesComponent.LoadBundle(uiBundleDesName);
            resourcesComponent.LoadBundle(uiBundleResName);
            AssetBundle uiBundleDes = resourcesComponent.GetAssetBundle(uiBundleDesName);
            AssetBundle uiBundleRes = resourcesComponent.GetAssetBundle(uiBundleResName);
            UIPackage uiPackage;

            // With a null resource bundle, the package is added from the description bundle alone.
            if (uiBundleRes != null)
            {
                uiPackage = UIPackage.AddPackage(uiBundleDes, uiBundleRes);
            }
            else
            {
                uiPackage = UIPackage.AddPackage(uiBundleDes);
            }

            if (!packages.ContainsKey(type))
            {
                packages.Add(type, uiPackage);
            }
        }
    }

    /// <summary>
    /// 异步添加UIPackage
    /// </summary>
    /// <param name="type">FUI的类型 - 也就是FUI的包名</param>
    /// <returns></returns>
    public async System.Threading.Tasks.Task AddPackageAsync(string type)
    {
        if (Define.IsEditorMode)
        {
            // Awaiting a completed task finishes at once, so the editor branch runs synchronously
            // and, unlike AddPackage, offers no "res" option.
            await System.Threading.Tasks.Task.CompletedTask;
            // 加载Assets原始资源
            string filePath = $"{FUI_PACKAGE_DIR}/{type}";
            UIPackage uiPackage = UIPackage.AddPackage($"{filePath}");
            if (!packages.ContainsKey(type))
            {
                packages.Add(type, uiPackage);
            }
        }
        else
        {
            // 加载AB包资源
            string uiBundleDesName = $"{type}_fui".StringToAB();
            string uiBundleResName = $"{type}".StringToAB();
            ABResources resourcesComponent = APP.ABResources;
            // Unlike AddPackage, this version has no already-loaded check. As there, a package
            // without a resource bundle keeps its resources in the description bundle.
            await resourcesComponent.LoadBundleAsync(uiBundleDesName);
            await resourcesComponent.LoadBundleAsync(uiBundleResName);
            AssetBundle uiBundleDes = resourcesComponent.GetAssetBundle(uiBundleDesName);
            AssetBundle uiBundleRes = resourcesComponent.GetAssetBundle(uiBundleResName);
            UIPackage uiPackage = uiBundleRes != null ? UIPackage.AddPackage(uiBundleDes, uiBundleRes) : UIPackage.AddPackage(uiBundleDes);
            if (!packages.ContainsKey(type))
            {
                packages.Add(type, uiPackage);
            }
        }
    }

    /// <summary>
    /// 移除UIPackage
    /// </summary>
    /// <param name="type">FUI类型</param>
    public void RemovePackage(string type)
    {
        if (packages.TryGetValue(type, out UIPackage package))
        {
            // The package is removed from FairyGUI only while FairyGUI still knows it by name, and
            // is then dropped from the local record.
            if (UIPackage.GetByName(package.name) != null)
            {
                UIPackage.RemovePackage(package.name);
            }

            if (packages.ContainsKey(type))
            {
                packages.Remove(type);
            }
        }

        // Outside the editor, both bundle names are unloaded even when type was never recorded
        // here.
        if (!Define.IsEditorMode)
        {
            string uiBundleDesName = $"{type}_fui".StringToAB();
            string uiBundleResName = $"{type}".StringToAB();
            APP.ABResources.UnloadBundle(uiBundleDesName);
            APP.ABResources.UnloadBundle(uiBundleResName);
        }
    }

}
