/*
 * Keeps a static name-to-object table of prefabs. AddPrefab stores or replaces an entry and logs
 * it, and GetPrefab returns it cast to GameObject, or null when the key is absent or the object is
 * not a GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssetManager : Singleton<AssetManager>
{
    private static Dictionary<string, UnityEngine.Object> mPrefabs = new Dictionary<string, UnityEngine.Object>();
    public void AddPrefab(string key,UnityEngine.Object obj)
    {
        if (mPrefabs.ContainsKey(key))
            mPrefabs[key] = obj;
        else
            mPrefabs.Add(key, obj);
        Debug.Log("====AssetManager AddPrefabs====key:" + key + "   obj:" + obj);
    }
    public GameObject GetPrefab(string key)
    {
        if (mPrefabs.ContainsKey(key))
            return mPrefabs[key] as GameObject;
        else
            Debug.Log("没有对应Key值:" + key);
        return null;
    }
}
