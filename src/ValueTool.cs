/*
 * Number helpers: level-scaled sums built from a comma list, and adding values into an attribute
 * map.
 */
using System.Collections.Generic;

public class ValueTool
{
    /// <summary>
    /// value为"基础值,成长1,成长2,…"：1级为基础值，之后每升一级加上该级所在段的成长值，
    /// 每段step级，最后一段一直延续
    /// </summary>
    public static float GetSplitSum(int level, string value, int step)
    {
        string[] spl = value.Split(',');
        float sum = float.Parse(spl[0]);
        // Level 1 or below returns the base value.
        for (int lv = 2; lv <= level && spl.Length > 1; lv++)
        {
            // For example, with level 5, "10,1,2" and step 2, levels 2 and 3 add 1 and levels 4
            // and 5 add 2, for a total of 16.
            int band = System.Math.Min((lv - 2) / step + 1, spl.Length - 1);
            sum += float.Parse(spl[band]);
        }
        return sum;
    }

    public static void AddAttr(Dictionary<GameY.AttributeType, float> attr, GameY.AttributeType type, float value)
    {
        if (attr.ContainsKey(type))
        {
            attr[type] += value;
        }
        else
        {
            attr.Add(type, value);
        }
    }
}
