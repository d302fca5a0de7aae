/*
 * Holds one buff's parameters, built in one of three ways: from a skill's buff string plus the
 * buff template row, by copying an existing buff or deriving the follow-up buff that a mark
 * spawns, or from an id alone with a fixed two-turn duration. Template fields are read through
 * XmlManager.GetRow and turned into enum and numeric values. Trigger fields are filled only for
 * Triggle buffs, and layer or stack limits only for Mark and Attr buffs.
 */
using UnityEngine;

public class BuffData : SkillBase
{
	public FighterData maker;
	public int markLayer = 1;
	public GameY.BuffType type;
	public float hit;
	public GameY.AttributeType attr;
	public float value;
	public int target;
	public GameY.SkillTriggerType trigger;
	public bool isMe;

	public int markLayerMax;
	public int markBuff;
	public int addMax;
	public int add;
	public int markTurn;

	public Transform effect;
	public bool isShow;

	/// <summary>
	/// With mark false this copies bd but resets cdNow to the full cd rather than bd's remaining
	/// turns. With mark true it builds the buff that bd's mark spawns: id comes from markBuff,
	/// duration from markTurn, and target, icon and type from that buff's own template row.
	/// </summary>
	public BuffData(BuffData bd, bool mark = false)
	{
		if (!mark)
		{
			id = bd.id;
			type = bd.type;
			hit = bd.hit;
			level = bd.level;
			attr = bd.attr;
			value = bd.value;
			target = bd.target;
			cd = bd.cd;
			cdNow = bd.cd;
			trigger = bd.trigger;
			speciel = bd.speciel;
			isMe = bd.isMe;
			markLayerMax = bd.markLayerMax;
			markBuff = bd.markBuff;
			markTurn = bd.markTurn;
			icon = bd.icon;
			add = bd.add;
			addMax = bd.addMax;
		}
		else
		{
			id = bd.markBuff;
			var temp = XmlManager.GetRow(XmlManager.XmlType.buffTemplate, id);

			cd = bd.markTurn;
			cdNow = cd;
			hit = 10000;
			isMe = bd.isMe;
			attr = bd.attr;
			value = bd.value;
			if (temp.ContainsKey("target"))
				target = int.Parse(temp["target"]);
			if (temp.ContainsKey("icon"))
				icon = temp["icon"];


            type = (GameY.BuffType)int.Parse(temp["type_buff"]);
			if (type == GameY.BuffType.Triggle)
			{
                trigger = (GameY.SkillTriggerType)int.Parse(temp["trigger_condition"]);
                speciel = (GameY.SkillSpecielType)int.Parse(temp["trigger_buffEffect"]);
			}
		}
	}

	public BuffData(string buff, string buffValue, int lv)
	{
		level = lv;
		var spl = buff.Split(',');
		id = int.Parse(spl[0]);
		var temp = XmlManager.GetRow(XmlManager.XmlType.buffTemplate, id);

		// buff is "id,cd,hit,side"; hit is stored in ten-thousandths, so 5000 gives 0.5, and
		// side 0 sets isMe.
		cd = int.Parse(spl[1]);
		cdNow = cd;
		hit = int.Parse(spl[2]) * 0.0001f;
		isMe = int.Parse(spl[3]) == 0;
		if (temp.ContainsKey("target"))
			target = int.Parse(temp["target"]);
		// target must be read before this line, because target 0 flips the sign, so a level sum of
		// 30 becomes -30.
		value = ValueTool.GetSplitSum(level, buffValue, 10)*(target == 0 ? -1 : 1);
        type = (GameY.BuffType)int.Parse(temp["type_buff"]);
		if  ( temp.ContainsKey("buff_attribute"))
            attr = (GameY.AttributeType)int.Parse(temp["buff_attribute"]);

		if (temp.ContainsKey("icon"))
			icon = temp["icon"];

		if (type == GameY.BuffType.Triggle)
		{
            trigger = (GameY.SkillTriggerType)int.Parse(temp["trigger_condition"]);
            speciel = (GameY.SkillSpecielType)int.Parse(temp["trigger_buffEffect"]);
		}
		else if (type == GameY.BuffType.Mark)
		{
			// markArg holds three comma-separated ints: the layer cap, the follow-up buff id and
			// that buff's duration.
			var t = temp["markArg"].Split(',');
			markLayerMax = int.Parse(t[0]);
			markBuff = int.Parse(t[1]);
			markTurn = int.Parse(t[2]);
		}
		else if (type == GameY.BuffType.Attr)
		{
			// For Attr buffs markArg is a single int, the stack cap.
			if (temp.ContainsKey("markArg"))
				addMax = int.Parse(temp["markArg"]);
		}
    }

    public BuffData(int id)
    {
        this.id = id;
        cd = 2;
        cdNow = cd;
        var temp = XmlManager.GetRow(XmlManager.XmlType.buffTemplate, id);
        if (temp.ContainsKey("icon"))
            icon = temp["icon"];
    }
}
