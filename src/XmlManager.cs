/*
 * Loads each XmlType table from its file into a static map from id to attribute row, then raises
 * EVENT_LOADED so listeners can read the tables. GetTable and GetRow read that map. Both throw for
 * a table that is not loaded yet, while GetRow returns null for an unknown id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// 模板表：StreamingAssets/Xml/表名.xml，一个元素一行，属性为列，id属性为键
/// </summary>
public class XmlManager : ManagerBase<XmlManager>, ManagerInterface
{
    public const int EVENT_LOADED = -80001;

    public enum XmlType
    {
        skillTemplate,
        buffTemplate,
        skillTriggerTemplate,
        heroBaseTemplate,
        monsterTemplate,
        guideTemplate,
        languageTemplate,
    }

    static Dictionary<XmlType, Dictionary<int, Dictionary<string, string>>> tables = new Dictionary<XmlType, Dictionary<int, Dictionary<string, string>>>();

    public void Init()
    {
        foreach (XmlType type in System.Enum.GetValues(typeof(XmlType)))
        {
            XmlDocument doc = new XmlDocument();
            // The enum member's name is the file name, for example languageTemplate.xml.
            doc.Load(Path.Combine(Path.Combine(Application.streamingAssetsPath, "Xml"), type + ".xml"));
            Dictionary<int, Dictionary<string, string>> table = new Dictionary<int, Dictionary<string, string>>();
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Comments and whitespace nodes are skipped, so only elements become rows.
                if (node.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                Dictionary<string, string> row = new Dictionary<string, string>();
                foreach (XmlAttribute attr in node.Attributes)
                {
                    row.Add(attr.Name, attr.Value);
                }
                // Every row needs an integer id. A missing or duplicate id throws and stops the
                // load, so the later tables stay unloaded.
                table.Add(int.Parse(row["id"]), row);
            }
            // Uses assignment rather than Add, so calling Init a second time reloads the tables.
            tables[type] = table;
        }
        DoEvent(EVENT_LOADED);
    }

    /// <summary>
    /// 注册表格加载完成事件
    /// </summary>
    public void AddEvent(eventHandler handler)
    {
        AddEvent(EVENT_LOADED, handler);
    }

    public static Dictionary<int, Dictionary<string, string>> GetTable(XmlType type)
    {
        return tables[type];
    }

    public static Dictionary<string, string> GetRow(XmlType type, int id)
    {
        Dictionary<string, string> row;
        return tables[type].TryGetValue(id, out row) ? row : null;
    }
}
