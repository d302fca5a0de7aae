/*
 * Turns a skillTemplate row and an action string into a skill's numbers, attribute corrections and
 * buffs, plus a staged presentation: release, function, effect, special-show, camera and audio
 * parts. The full constructor fills the data first, then parses the action, then collects the
 * effect names to download. The two-argument constructor fills only the template data, leaving
 * every part at its defaults and downloadList null. The action string comes from the caller unless
 * it is empty, in which case the template's action is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillData : SkillBase
{
	public List<string> downloadList;//下载资源列表
	
	public int hurt = 0;//伤害量
	public float baseValue = 0;//技能基础攻击力

	/// <summary>
	/// Null when the template row has no attrCorrect entry; correctTargetAttr and buffList are
	/// likewise null when their entries are absent.
	/// </summary>
	public Dictionary<GameY.AttributeType, float> correctAttr;
	public Dictionary<GameY.AttributeType, float> correctTargetAttr;//属性修正
	public List<BuffData> buffList;

    public GameY.SkillType skillType;
    public GameY.SkillTargetType targetType;
    public GameY.SkillTargetRange targetRange;
    public int randomCount = 0;
    public GameY.SkillAIType ai;//特殊ai

	public Vector3 effectColor = new Vector3();//技能整体特效颜色
	public bool isBig = false;
	public bool canCounter = false;

	#region 技能ACT部分字串拆分项

	//发射部分
	public struct Release
	{
		public string effectNameF;
        public GameY.Act actF;
        public GameY.SkillMoveType moveType;
		public bool moveAct;
		public float moveDelay;
		public float moveTime;
		public float endTime;
		public string effectNameB;
        public GameY.Act actB;
	}
	public Release releasePart = new Release();

	//功能部分
	public struct Function
	{
		public int combo;
		public List<float> deltaTime;
		public string effectFly;
		public float flyTime;
		public string effectAll;
		public float endTime;
	}
	public Function functionPart = new Function();
	
	//效果部分
	public struct Effect
	{
		public List<string> effectName;
		public float endTime;
		public bool waitCamera;
        public GameY.CameraBack cameraBack;
	}
	public Effect effectPart = new Effect();
	
	//特殊效果部分
	public struct Special
	{
        public List<GameY.SkillShowType> type;
		public List<float> startTime;
		public List<float> endTime;
	}
	public Special specialPart = new Special();
	
	//镜头部分
	public struct CameraWay
	{
		public List<int> index;
        public List<GameY.CameraType> cameraType;
		public List<float> startTime;
		public List<float> frontStay;
		public List<float> BackStay;
	}
	public CameraWay cameraPart = new CameraWay();

    public struct Audio
    {
        public string releaseAudio;
        public float delayRelease;
        public string functionAudio;
        public float delayFunction;
        public string effectAudio;
        public float delayEffect;
    }
    public Audio audioPart = new Audio();
    #endregion

	/// <summary>
	/// A non-empty action argument replaces the template's action.
	/// </summary>
	public SkillData(int id, int lv, bool big, string action = "")
	{
		isBig = big;
		action = InitData(id, lv, action);
		ParseAction(action);
		
		GetDownloads();
	}

    public SkillData(int id, int lv)
    {
        InitData(id, lv, string.Empty);
    }
    /// <summary>
    /// Returns the action string to parse: the caller's if non-empty, else the template's, else
    /// empty.
    /// </summary>
    private string InitData(int id, int lv, string action)
    {
        this.id = id;
        level = lv;
        // These start as empty rather than null because GetDownloads skips only names equal to
        // string.Empty; a null name would be added to the list.
        releasePart.effectNameF = string.Empty;
        releasePart.effectNameB = string.Empty;
        functionPart.effectFly = string.Empty;
        functionPart.effectAll = string.Empty;
        audioPart.releaseAudio = string.Empty;
        audioPart.effectAudio = string.Empty;
        audioPart.functionAudio = string.Empty;
        var temp = XmlManager.GetRow(XmlManager.XmlType.skillTemplate, id);

        if (action == string.Empty && temp.ContainsKey("action"))
            action = temp["action"];
        if (temp.ContainsKey("hurt"))
            hurt = int.Parse(temp["hurt"]);
        if (temp.ContainsKey("baseValue"))
            baseValue = ValueTool.GetSplitSum(lv , temp["baseValue"] , 10);

        if (temp.ContainsKey("skill_sType"))
            skillType = (GameY.SkillType)byte.Parse(temp["skill_sType"]);
        if (temp.ContainsKey("skill_target"))
            targetType = (GameY.SkillTargetType)byte.Parse(temp["skill_target"]);
        if (temp.ContainsKey("target_range"))
            targetRange = (GameY.SkillTargetRange)byte.Parse(temp["target_range"]);
        if (temp.ContainsKey("randomCount"))
            randomCount = byte.Parse(temp["randomCount"]);
        if (temp.ContainsKey("target_sAI"))
            ai = (GameY.SkillAIType)byte.Parse(temp["target_sAI"]);
        if (temp.ContainsKey("skill_buffEffect"))
            speciel = (GameY.SkillSpecielType)byte.Parse(temp["skill_buffEffect"]);

        if (temp.ContainsKey("Color"))
        {
            var tempC = temp["Color"].Split(',');
            // Channel values from 0 to 255 are scaled to about 0 to 1, so 255 * 0.0039 gives
            // 0.9945.
            effectColor = new Vector3(int.Parse(tempC[0]), int.Parse(tempC[1]), int.Parse(tempC[2])) * 0.0039f;
        }
        if (temp.ContainsKey("attrCorrect"))
        {
            correctAttr = new Dictionary<GameY.AttributeType, float>();
            var spl = temp["attrCorrect"].Split('|');
            // Entries alternate type and value; Dictionary.Add throws if a type repeats.
            for (int i = 0; i < spl.Length; i += 2)
            {
                correctAttr.Add((GameY.AttributeType)int.Parse(spl[i]), float.Parse(spl[i + 1]));
            }
        }
        if (temp.ContainsKey("deAttrCorrect"))
        {
            correctTargetAttr = new Dictionary<GameY.AttributeType, float>();
            var spl = temp["deAttrCorrect"].Split('|');
            for (int i = 0; i < spl.Length; i += 2)
            {
                correctTargetAttr.Add((GameY.AttributeType)int.Parse(spl[i]), float.Parse(spl[i + 1]));
            }
        }

        if (temp.ContainsKey("name_i18n"))
            name = GameYTools.GetLanguage(int.Parse(temp["name_i18n"]));
        if (temp.ContainsKey("description_i18n"))
            about = GameYTools.GetLanguage(int.Parse(temp["description_i18n"]));
        icon = temp["icon"];

        if (temp.ContainsKey("buff"))
        {
            buffList = new List<BuffData>();
            // Entries alternate a buff string and its value string, and each pair becomes one
            // BuffData at this skill's level.
            var buffs = temp["buff"].Split('|');
            for (int i = 0; i < buffs.Length; i += 2)
            {
                buffList.Add(new BuffData(buffs[i], buffs[i + 1], level));
            }
        }

        return action;
    }

	/// <summary>
	/// 获取下载资源列表
	/// </summary>
	private void GetDownloads()
	{
		// Adds each non-empty release and function effect name and every result effect name; the
		// result list is null when no action was parsed.
		downloadList = new List<string>();

		if (releasePart.effectNameF != string.Empty)
		{
			downloadList.Add(releasePart.effectNameF);
		}
		if (releasePart.effectNameB != string.Empty)
		{
			downloadList.Add(releasePart.effectNameB);
		}
        if (functionPart.effectFly != string.Empty)
        {
            downloadList.Add(functionPart.effectFly);
        }
        if (functionPart.effectAll != string.Empty)
		{
			downloadList.Add(functionPart.effectAll);
		}
        if (effectPart.effectName != null)
		{
			for (int i = 0; i < effectPart.effectName.Count; i++)
			{
				downloadList.Add(effectPart.effectName[i]);
			}
		}
	}
	
	public void ParseAction(string ac)
	{
		// An empty action leaves every part at its defaults. Otherwise the action needs six
		// '@'-separated sections, in the order release, function, result, special, camera, audio,
		// or indexing throws.
		if (ac != string.Empty)
		{
			string[] a = ac.Split('@');
			ParseRelease(a[0]);
			ParseFunction(a[1]);
			// Camera is parsed before the result section because ParseResult reads two extra
			// fields only when cameraPart.index is set.
			ParseCamera(a[4]);
			ParseResult(a[2]);
			ParseSpecial(a[3]);
			ParseAudio(a[5]);
		}
	}
	
	#region 技能解析
	
	/// <summary>
	/// 发射过程解析
	/// </summary>
	/// <param name="str"></param>
	public void ParseRelease(string str)
	{
		// Fields are '|'-separated and read in order. When moveType is None the five move fields
		// are absent, so endTime is the fourth field instead of the ninth.
		string[] spl = str.Split('|');
		int i = -1;
		i++;
		releasePart.effectNameF = spl[i];
		i++;
        releasePart.actF = (GameY.Act)byte.Parse(spl[i]);
		i++;
        releasePart.moveType = (GameY.SkillMoveType)byte.Parse(spl[i]);
        if (releasePart.moveType != GameY.SkillMoveType.None)
		{
			i++;
			releasePart.moveDelay = float.Parse(spl[i]);
			i++;
			releasePart.moveTime = float.Parse(spl[i]);
			i++;
			// Only the value 1 turns moveAct on.
			releasePart.moveAct = int.Parse(spl[i]) == 1;
			i++;
			releasePart.effectNameB = spl[i];
			i++;
            releasePart.actB = (GameY.Act)byte.Parse(spl[i]);
		}
		i++;
		releasePart.endTime = float.Parse(spl[i]);
	}
	
	/// <summary>
	/// 功能过程解析
	/// </summary>
	/// <param name="str"></param>
	public void ParseFunction(string str)
	{
		int i = -1;
		string[] spl = str.Split('|');
        i++;
        functionPart.combo = int.Parse(spl[i]);
        // With combo non-zero, the next field lists '#'-separated delays and may be empty; with
        // combo 0, deltaTime stays null.
        if (functionPart.combo != 0)
        {
            i++;
            functionPart.deltaTime = new List<float>();
            if (spl[i] != string.Empty)
            {
                string[] temp = spl[i].Split('#');
                for (int j = 0; j < temp.Length; j++)
                {
                    functionPart.deltaTime.Add(float.Parse(temp[j]));
                }
            }
        }
		// Example: "2|0.1#0.2|fly|0.3|all" gives combo 2, delays 0.1 and 0.2, flyTime 0.3 and
		// effectAll "all", with no endTime field.
		i++;
		functionPart.effectFly = spl[i];
		if (functionPart.effectFly != string.Empty)
		{
			i++;
			functionPart.flyTime = float.Parse(spl[i]);
		}
		i++;
		functionPart.effectAll = spl[i];
        // endTime is present only for a single hit with no fly effect, e.g. "0|||0.8" gives an
        // empty effectAll and endTime 0.8.
        if (functionPart.combo == 0 && functionPart.effectFly == string.Empty)
		{
			i++;
			functionPart.endTime = float.Parse(spl[i]);
		}
	}
	
	/// <summary>
	/// 效果过程解析
	/// </summary>
	/// <param name="str"></param>
	public void ParseResult(string str)
	{
		int i = -1;
		string[] spl = str.Split('|');
		i++;
		effectPart.effectName = new List<string>();
		// An empty first field gives an empty list rather than null, so GetDownloads adds nothing.
		if (spl[i] != string.Empty)
		{
			string[] temp = spl[i].Split('#');
			for (int j = 0; j < temp.Length; j++)
			{
				effectPart.effectName.Add(temp[j]);
			}
		}
		i++;
		effectPart.endTime = float.Parse(spl[i]);
		// The two camera fields are there only when the action has a camera section.
		if (cameraPart.index != null)
		{
			i++;
			effectPart.waitCamera = spl[i] == "1";
			i++;
            effectPart.cameraBack = (GameY.CameraBack)byte.Parse(spl[i]);
		}
	}
	
	/// <summary>
	/// 特殊效果解析
	/// </summary>
	/// <param name="str"></param>
	public void ParseSpecial(string str)
	{
		string[] temp = str.Split('#');
		// Entries are type#start#end triples. Fewer than three fields leaves the lists null, and
		// fields past the last full triple are ignored, so seven fields give two entries.
		if (temp.Length > 2)
		{
			int count = temp.Length / 3;
            specialPart.type = new List<GameY.SkillShowType>();
			specialPart.startTime = new List<float>();
			specialPart.endTime = new List<float>();
			for (int i = 0; i < count; i++)
			{
                specialPart.type.Add((GameY.SkillShowType)byte.Parse(temp[i * 3]));
				specialPart.startTime.Add(float.Parse(temp[i * 3 + 1]));
				specialPart.endTime.Add(float.Parse(temp[i * 3 + 2]));
			}
		}
	}
	
	/// <summary>
	/// 镜头参数解析
	/// </summary>
	/// <param name="str"></param>
	public void ParseCamera(string str)
	{
		string[] temp = str.Split('#');
		// Entries are five-field groups. Fewer than five fields leaves index null, which makes
		// ParseResult skip its camera fields. Fields past the last full group are ignored.
		if (temp.Length > 4)
		{
			int count = temp.Length / 5;
			cameraPart.index = new List<int>();
            cameraPart.cameraType = new List<GameY.CameraType>();
			cameraPart.startTime = new List<float>();
			cameraPart.frontStay = new List<float>();
			cameraPart.BackStay = new List<float>();
			for (int i = 0; i < count; i++)
			{
				// The index is parsed as a byte, so values above 255 throw.
				cameraPart.index.Add(byte.Parse(temp[i * 5]));
                cameraPart.cameraType.Add((GameY.CameraType)byte.Parse(temp[i * 5 + 1]));
				cameraPart.startTime.Add(float.Parse(temp[i * 5 + 2]));
				cameraPart.frontStay.Add(float.Parse(temp[i * 5 + 3]));
				cameraPart.BackStay.Add(float.Parse(temp[i * 5 + 4]));
			}
		}
	}

    /// <summary>
    /// 音效参数解析
    /// </summary>
    /// <param name="str"></param>
    public void ParseAudio(string str)
    {
        // An empty section keeps the empty names set in InitData. Otherwise six fields alternate a
        // sound name and its delay, for release, function and effect in that order.
        if (str != string.Empty)
        {
            int i = -1;
            string[] spl = str.Split('|');
            i++;
            audioPart.releaseAudio = spl[i];
            i++;
            audioPart.delayRelease = float.Parse(spl[i]);
            i++;
            audioPart.functionAudio = spl[i];
            i++;
            audioPart.delayFunction = float.Parse(spl[i]);
            i++;
            audioPart.effectAudio = spl[i];
            i++;
            audioPart.delayEffect = float.Parse(spl[i]);
        }
    }

	#endregion
}
