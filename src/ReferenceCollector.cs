/*
 * Key/object pairs set in the prefab; Get returns the first entry with a matching key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ReferenceCollectorData
{
    public string key;
    public UnityEngine.Object gameObject;
}

/// <summary>
/// Named references to objects, filled in the prefab.
/// </summary>
public class ReferenceCollector : MonoBehaviour
{
    public List<ReferenceCollectorData> data = new List<ReferenceCollectorData>();

    public T Get<T>(string key) where T : class
    {
        foreach (ReferenceCollectorData item in data)
        {
            if (item.key == key)
            {
                // A first match that is not a T gives null; later entries with the same key are
                // not tried.
                return item.gameObject as T;
            }
        }
        return null;
    }
}
