/*
 * Parses each table's JSON text once into the type it is given and stores the result by key; Load
 * later casts the stored object back to T.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the game data tables that DataPreloadTask hands over, parsed once into their types.
/// </summary>
public class DataManager
{
    private readonly Dictionary<string, object> data = new Dictionary<string, object>();

    public static DataManager Instance
    {
        get { return Nested.instance; }
    }

    public void PreLoad(string key, Type type, TextAsset asset)
    {
        if (type == null)
        {
            Debug.LogErrorFormat("No type for data {0}", key);
            // Without a type, the table is skipped with only an error logged.
            return;
        }

        // A second PreLoad under the same key replaces the earlier table.
        data[key] = JsonConvert.DeserializeObject(asset.text, type);
    }

    public T Load<T>(string key)
    {
        object value;
        if (!data.TryGetValue(key, out value))
        {
            Debug.LogErrorFormat("Data {0} is not loaded", key);
            // A missing key logs an error and returns null or zero instead of throwing; an
            // existing entry asked for as the wrong T throws InvalidCastException at the cast
            // below.
            return default(T);
        }

        return (T)value;
    }

    private class Nested
    {
        internal static readonly DataManager instance = new DataManager();
    }
}
