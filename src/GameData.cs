/*
 * Loads each data table from a JSON text asset under Resources/Data named after its row type,
 * caching every list in a generic static holder so each type deserializes once; texts load once
 * into a dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public static class GameData
{
    //每张表只读取一次
    private static class Table<T>
    {
        public static List<T> rows;
    }

    private static Dictionary<string, string> texts;

    public static List<T> getAllData<T>()
    {
        return Table<T>.rows ??= JsonConvert.DeserializeObject<List<T>>(Resources.Load<TextAsset>("Data/" + typeof(T).Name).text);
    }

    public static T getSingleData<T>(int id) where T : TableRow
    {
        // A missing ID gives null.
        return getAllData<T>().FirstOrDefault(a => a.ID == id);
    }

    public static string getText(string id)
    {
        texts ??= JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Data/Text").text);
        // An unknown key throws.
        return texts[id];
    }
}
