/*
 * Static helpers: text lookup in the language table by id, and a head notice that is only logged.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameYTools
{
    /// <summary>
    /// 多语言文本，表中没有的id返回id本身
    /// </summary>
    public static string GetLanguage(int id)
    {
        Dictionary<string, string> row = XmlManager.GetRow(XmlManager.XmlType.languageTemplate, id);
        // For example, an id with no row, such as 7, returns "7".
        return row != null ? row["text"] : id.ToString();
    }

    /// <summary>
    /// 屏幕顶部飘字提示
    /// </summary>
    public static void ShowHead(string text, bool ok)
    {
        Debug.Log(text);
    }
}
