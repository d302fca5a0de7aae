/*
 * Builds a passive skill from its skillTriggerTemplate row: trigger condition, chance, optional
 * buff and attribute changes, and an optional linked skill. When an owner is given, the linked
 * skill is built, queued for download and stored in the owner's triggerSkillList. A DeadCall
 * passive also becomes the owner's death skill.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PassiveSkillData : SkillBase
{
	public FighterData user;
    public GameY.SkillTriggerType triggerType;
	public float triggerRadio;
	public BuffData triggerBuff;
	public Dictionary<GameY.AttributeType, float> triggerAttr;
    public GameY.SkillTargetType triggerTargetType;
    public GameY.SkillTargetRange triggerRange;

    public float power;

	public string[] condition;

	public PassiveSkillData(FighterData fd, int id, int lv)
	{
		user = fd;
		this.id = id;
		level = lv;
		InitData();
		
		// Registration needs an owner, so a null fd yields data only.
		if (fd != null)
		{
			TriggleSkillAdd();
		}
	}

	private void InitData()
	{
		var temp = XmlManager.GetRow(XmlManager.XmlType.skillTriggerTemplate, id);

		if (temp.ContainsKey("cd"))
			cd = int.Parse(temp["cd"]);
		// Starts with no cooldown remaining, so the passive can fire at once.
		cdNow = 0;

        power = float.Parse(temp["fightPower"]);

        triggerType = (GameY.SkillTriggerType)byte.Parse(temp["trigger_condition"]);
        triggerTargetType = (GameY.SkillTargetType)byte.Parse(temp["skill_target"]);
        triggerRange = (GameY.SkillTargetRange)byte.Parse(temp["target_range"]);

		if (temp.ContainsKey("trigger_buffEffect"))
            speciel = (GameY.SkillSpecielType)byte.Parse(temp["trigger_buffEffect"]);
		if (temp.ContainsKey("triggerSkillId"))
			triggerSkill = int.Parse(temp["triggerSkillId"]);

		if (temp.ContainsKey("triggerPro"))
            triggerRadio = ValueTool.GetSplitSum(level, temp["triggerPro"], 10)*0.0001f;
		if (temp.ContainsKey("triggerBuff"))
			triggerBuff = new BuffData(temp["triggerBuff"], temp["buffValue"], level);

		if (temp.ContainsKey("conditionArg"))
			condition = temp["conditionArg"].Split(',');

		if (temp.ContainsKey("name_i18n"))
            name = GameYTools.GetLanguage(int.Parse(temp["name_i18n"]));
		if (temp.ContainsKey("description_i18n"))
            about = GameYTools.GetLanguage(int.Parse(temp["description_i18n"]));
		icon = temp["icon"];

		triggerAttr = new Dictionary<GameY.AttributeType, float>();
		if (temp.ContainsKey("attribute"))
		{
			// Entries alternate type and value, e.g. "1|100|3|50" adds to types 1 and 3 through
			// ValueTool.AddAttr; values are negated when the skill targets enemies.
			var sps = temp["attribute"].Split('|');
			for (int i = 0; i < sps.Length; i += 2)
			{
                GameY.AttributeType t = (GameY.AttributeType)int.Parse(sps[i]);
				float v = ValueTool.GetSplitSum(level, sps[i + 1], 10);
				ValueTool.AddAttr(triggerAttr, t, v * (triggerTargetType == GameY.SkillTargetType.Enemy ? -1 : 1));
			}
		}
    }

	/// <summary>
	/// 触发技能添加进技能明细表中
	/// </summary>
	public void TriggleSkillAdd()
	{
		// Skips an id already in the list, so passives sharing a linked skill reuse one SkillData
		// and one download request.
		if (triggerSkill != 0 && !user.triggerSkillList.ContainsKey(triggerSkill))
		{
			var temp = new SkillData(triggerSkill, level, false, string.Empty);
			ManagerBase<DownloadManager>.instance.DownLoadSkill(temp);
			user.triggerSkillList.Add(triggerSkill, temp);
            if (speciel == GameY.SkillSpecielType.DeadCall)
            {
                user.deadSkill = temp;
                user.fourceDeadCall = true;
            }
		}
	}
}
