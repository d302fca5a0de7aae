/*
 * Decides when a tutorial guide should start and records which guides a player has finished. After
 * the guide table loads, LoadXml indexes each row by trigger type. GuideCheck then looks up a
 * guide for a trigger value and skips it if it is saved as finished or the player's level has
 * reached the row's level. Otherwise it hands the row's steps to the guide panel. nowGuideID is
 * shared state: GuideCheck sets it and SaveGuide later marks that same id as done, so SaveGuide
 * must come after the check for the guide it finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuideManager : ManagerBase<GuideManager>, ManagerInterface
{
    public static bool isGuide = false;
    public const int EVENT_FINISH = -40001;

    /// <summary>
    /// Values start at 1 and are cast straight from the table's trigger_guide column, so their
    /// numbers must match the ones used there.
    /// </summary>
    public enum GuideType
    {
        Level = 1,
        Mission,
        Speciel,
        Battle,
        BattleFinish,
        BattleHardFinish,
        PrepareBattle,
    }
    public enum GuideWidget
    {
        LeftTalk = 1,
        RightTalk,
        Black,
        Triggle,
        Button,
        Menu,
        Wait,
        AutoClose,
        Button2,
        Save,
        AnyKey,
        NPCMark,
    }

    bool isBuildGuide = false;
    List<string> buildTempList;

    Dictionary<GuideType, Dictionary<int, int>> allGuide;
    public int nowGuideID = 0;
    public GuideManager()
    {
    }
    public void Init()
    {
        // LoadXml is attached here and detaches itself from EVENT_LOADED on its first run, so the
        // index is built once.
        ManagerBase<XmlManager>.instance.AddEvent(LoadXml);
    }

    public void LoadXml(params object[] ob)
    {
        ManagerBase<XmlManager>.instance.RemoveEvent(XmlManager.EVENT_LOADED, LoadXml);
        allGuide = new Dictionary<GuideType, Dictionary<int, int>>();
        var guideTable = XmlManager.GetTable(XmlManager.XmlType.guideTemplate);
        foreach (int index in guideTable.Keys)
        {
            int useType = int.Parse(guideTable[index]["trigger_guide"]);
            int triggerValue = guideTable[index].ContainsKey("triggerValue") ? int.Parse(guideTable[index]["triggerValue"]) : 0;
            GuideType GT = (GuideType)useType;
            if (!allGuide.ContainsKey(GT))
            {
                allGuide.Add(GT, new Dictionary<int, int>());
            }
            // For Speciel rows the key is the row id and the value the trigger value. Every other
            // type is reversed, mapping trigger value to row id, so two rows of one such type with
            // the same trigger value make Dictionary.Add throw.
            if (GT == GuideType.Speciel)
            {
                allGuide[GT].Add(index, triggerValue);
            }
            else
            {
                allGuide[GT].Add(triggerValue, index);
            }
        }
    }

    public void GuideCheck(GuideType type, int value,bool newGuide=false)
    {
        if (UIBase<GuidePanel>.instance != null && allGuide.ContainsKey(type))
        {
            // isNewGuided sits left of the || so it always runs and sets nowGuideID, even when
            // newGuide forces the guide to start regardless of saved progress.
            if (isNewGuided(type, value, out nowGuideID) || newGuide)
            {
                Dictionary<string, string> row = XmlManager.GetRow(XmlManager.XmlType.guideTemplate, nowGuideID);
                if (row != null)
                {
                    // A row with a level column is skipped once the player has reached it; a level
                    // 5 row with a level 5 player returns without starting.
                    if (row.ContainsKey("level") && int.Parse(row["level"]) <= NetData.playerData.level)
                    {
                        return;
                    }
                    DCEvent.onEvent("guideStart", nowGuideID.ToString());
                    UIBase<GuidePanel>.instance.AnalysisGuide(row["step"], row.ContainsKey("content_i18n") ? row["content_i18n"] : null);
                }
                else
                {
                    // No row exists for the id, for example when an unmapped trigger value left it
                    // at 0, so the finish event is raised instead.
                    DoEvent(EVENT_FINISH);
                }
            }
        }
    }

    /// <summary>
    /// Resolves the guide id and reports whether it is still unfinished. Speciel values are already
    /// row ids; other types go through the trigger-value map, and an unmapped value leaves id at 0.
    /// Progress is keyed by player id, then "Guide", then the id, so player 123 and guide 5 read
    /// "123Guide5". Anything but a stored 1 counts as new.
    /// </summary>
    bool isNewGuided(GuideType type, int value, out int id)
    {
        id = 0;
        if (type == GuideType.Speciel)
        {
            id = value;
        }
        else if (allGuide[type].ContainsKey(value))
        {
            id = allGuide[type][value];
        }
        return SaveManager.LoadInt(NetData.playerData.id + "Guide" + id) != 1;
    }

    public void SaveGuide()
    {
        // Marks the guide last chosen by GuideCheck as finished, under the same key isNewGuided
        // reads.
        SaveManager.Save(NetData.playerData.id + "Guide" + nowGuideID, 1);
    }

    void Update()
    {
    }

    /// <summary>
    /// Builds a slash-separated path of transform names from just below the object named Camera
    /// down to tf. Names are collected child-first with trailing commas, then walked backward past
    /// the empty last split entry. Btn under Panel under Camera gives "Btn,Panel,", which splits to
    /// Btn, Panel and empty, and ends as "Panel/Btn" once the trailing slash is removed.
    /// </summary>
    string GetUIPath(Transform tf)
    {
        string returnValue = string.Empty;
        while (tf != null)
        {
            returnValue += tf.name + ',';
            tf = tf.parent;
            if (tf != null && tf.name == "Camera")
                break;
        }
        string[] split = returnValue.Split(new char[] { ',' });
        returnValue = string.Empty;
        for (int i = split.Length - 2; i >= 0; i--)
        {
            returnValue += split[i] + '/';
        }
        returnValue = returnValue.Remove(returnValue.Length - 1);
        return returnValue;
    }

    void ManagerInterface.ClearEvent() { ClearEvent(); }
}
