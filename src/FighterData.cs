/*
 * Per-fighter skill hooks: triggered skills keyed by skill id, plus a skill for death.
 */
using System.Collections.Generic;

public class FighterData
{
    public Dictionary<int, SkillData> triggerSkillList = new Dictionary<int, SkillData>();//触发技能 [技能id]
    public SkillData deadSkill;//死亡时触发的技能
    public bool fourceDeadCall;//强制触发死亡技能
}
