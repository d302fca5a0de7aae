/*
 * Stores integers in PlayerPrefs and flushes to disk on every Save; unknown keys load as 0.
 */
using UnityEngine;

public class SaveManager
{
    public static int LoadInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public static void Save(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
