using System;
using System.Globalization;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Keeps the game's local saves, one file per key under Application.persistentDataPath. A save is
/// the saved object's type name on the first line and its JSON after it, so LoadGame gives back
/// an object of the type that was saved.
/// </summary>
public static class SaveDataSystem
{
    static SaveDataSystem()
    {
        // Dates are kept to the tick and with their kind.
        JsonMapper.RegisterExporter<DateTime>((date, writer) => writer.Write(date.ToString("o", CultureInfo.InvariantCulture)));
        JsonMapper.RegisterImporter<string, DateTime>(text => DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind));
    }

    static string PathOf(string key)
    {
        return Path.Combine(Application.persistentDataPath, key + ".sav");
    }

    public static bool DoesSaveGameExist(string key)
    {
        return File.Exists(PathOf(key));
    }

    public static void SaveData(object data, string key)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(PathOf(key), data.GetType().FullName + "\n" + JsonMapper.ToJson(data));
    }

    /// <summary>
    /// Null when there is no save under the key or it can't be read.
    /// </summary>
    public static object LoadGame(string key)
    {
        if (!DoesSaveGameExist(key))
        {
            return null;
        }
        try
        {
            string text = File.ReadAllText(PathOf(key));
            int lineEnd = text.IndexOf('\n');
            Type type = typeof(SaveDataSystem).Assembly.GetType(text.Substring(0, lineEnd));
            if (type == null)
            {
                return null;
            }
            return JsonMapper.ToObject(text.Substring(lineEnd + 1), type);
        }
        catch (Exception e)
        {
            Debug.LogError("Save " + key + " unreadable: " + e.Message);
            return null;
        }
    }
}
