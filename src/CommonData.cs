/*
 * Holds the shared data records of a Unity game and a generic manager singleton. Hero and player
 * records take their icon, prefab, job, radius and quality from the template row that XmlManager
 * returns for their rid. A hero is marked main when its rid is in the static mainHero list, and
 * only main heroes get avatar dressing. ManagerBase lazily attaches one component of type T to the
 * GameControl object on first access and registers it in GameControl.managerList. SkillBase counts
 * cooldown turns, and BattleData gathers the state of one battle for both sides together with
 * static battle limits.
 */
using UnityEngine;
using System.Collections.Generic;
using GameY;
using LitJson;
using Random = UnityEngine.Random;

    #region AllyBase
    /// <summary>
    /// Battle-side description of a hero or monster. rid selects the template row, and the two
    /// loaders overwrite display and model fields from that row, so set rid before calling either
    /// of them.
    /// </summary>
    public class HeroBase
    {
        public int id;                                                          //服务端英雄的唯一id
        public int rid;                                                         //rtid
        public OCType oc;                                                       //英雄类型(当守卫时隐藏显示)
        public bool main;                                                       //是否是主角英雄
        public string name;                                                     //英雄名称
        public string icon;                                                     //英雄头像
        public string half;                                                     //半身像
        public byte star = 1;                                                   //星级级别
        public int level =1;                                                    //等级
        public byte wakeLv;                                                     //觉醒级别 byte(8)
        public byte wakeLvMax;
        public float volume = 1;
        public QualityType quality;                                             //品质色阶
        public string prefab;                                                   //对预制件的命//
        public float radius;                                                    //模型半径
        public FighterType type;                                                //类型
        public int fightNum;                                                    //战术布局
        public float hpPercent;                                                 //利用当前血量初始   血量上限百分之几
        public float power;                                                     //利用当前怒气初始   怒气上限百分之几
        public int weaponID;                                                    //武器ID  avatar
        public int bodyID;                                                      //身体ID  avatar
        public int wingID;                                                      //翅膀ID  avatar
        public Transform mod;                                                   //战士的父物体

        /// <summary>
        /// Rids of main heroes, shared by every instance. GetHeroData and IsMainHero only read this
        /// list, so it must be filled before heroes are loaded.
        /// </summary>
        public static List<int> mainHero = new List<int>();
        public static List<int> needPart = new List<int>();

        /// <summary>
        /// Reads the hero template row for rid, copies its columns into the fields and returns the
        /// row so callers can read further columns. A missing column throws KeyNotFoundException
        /// from the dictionary indexer, and a non-numeric job, radius or quality value throws from
        /// Parse.
        /// </summary>
        public Dictionary<string, string> GetHeroData()
        {
            Dictionary<string, string> row = XmlManager.GetRow(XmlManager.XmlType.heroBaseTemplate, rid);
            icon = row["headImg"];
            prefab = row["prefab"];
            // The job column is stored as a number and cast straight to OCType, so a value of "2"
            // gives the enum member whose value is 2.
            oc = (OCType)(int.Parse(row["job"]));
            radius = float.Parse(row["radius"]);
		    // Heroes always get a volume of 1, while monsters take theirs from the radiusValue
		    // column.
		    volume = 1f;
            half = row["bodyImg"];
            type = FighterType.Hero;
            quality = (QualityType)(int.Parse(row["quality"]));
            // main is decided by rid, not by the server id held in id.
            main = mainHero.Contains(rid);
            return row;
        }
        /// <summary>
        /// Loads only prefab, radius and volume from the monster template row. icon, quality, oc,
        /// main and type keep whatever values they had before.
        /// </summary>
        public  Dictionary<string, string> GetMonsterData()
        {
            Dictionary<string, string> row = XmlManager.GetRow(XmlManager.XmlType.monsterTemplate, rid);
            prefab = row["prefab"];
            radius = float.Parse(row["radius"]);
		    volume = float.Parse(row["radiusValue"]);
            return row;
        }

        /// <summary>
        /// Compares the given value against mainHero, which GetHeroData fills by rid, so callers
        /// should pass a rid.
        /// </summary>
        public static bool IsMainHero(int id) 
        {
            return mainHero.Contains(id);
        }

        public void Avatar()
        {
            // Dressing is applied only when a parent transform exists and the hero is main.
            // weaponID, bodyID and wingID are read at the moment of this call, so set them first.
            if (mod == null || !main)
            {
                return;
            }
            InstanceManager.instance.Avatar(mod, weaponID, bodyID, wingID);
        }
    }
    #endregion

    #region ItemBase
    public class ItemBase
    {
        public int num;                                                     //物品数量
        public QualityType quality;                                         //物品品质
        public string icon;                                                 //物品图片
        public string name;                                                 //物品名称
        public int tempID;                                                  //物品模型ID
    }
    #endregion

    #region ManagerBase
    /// <summary>
    /// Lazy per-type singleton. The first read of instance adds a T component to the GameControl
    /// object and keeps it in a static field. Each closed generic type gets its own field.
    /// </summary>
    public class ManagerBase<T> : EventDispatcher where T : MonoBehaviour
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                // Unity's null comparison also treats a destroyed component as null, so a
                // destroyed manager is rebuilt on the next read. While GameControl.instance is
                // null, the getter returns null and tries again on the following read, so early
                // callers must handle null.
                if (_instance == null)
                {
                    if (GameControl.instance != null)
                    {
                        _instance = GameControl.instance.gameObject.AddComponent<T>();

                        // Registers the new manager in GameControl.managerList as a
                        // ManagerInterface. This runs once per creation, so the list gains one
                        // entry each time the singleton is rebuilt.
                        GameControl.managerList.Add(_instance as ManagerInterface);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Clearing the static reference when this object is destroyed makes the next read of
        /// instance create a new component.
        /// </summary>
        void OnDestroy()
        {
            _instance = null;
        }
    }
    #endregion

    #region 玩家数据
    /// <summary>
    /// Player summary whose identity fields come from outside, while icon, prefab, job, radius and
    /// quality come from the hero template row for rid.
    /// </summary>
    public class PlayerBase
    {
        public int id;                                                              //玩家ID
        public int rid;                                                             //玩家rid        
        public byte vip;                                                            //VIP等级
        public string name;                                                         //玩家名称
        public int level;                                                           //玩家等级
        public int allPower;                                                        //玩家战力
        public int title;                                                           //称号
        public QualityType quality;                                                 //玩家品质
        public byte star;                                                           //玩家星级
        public byte wake;                                                           //玩家觉醒级别
        public string icon;                                                         //玩家头像
        public string prefab;                                                       //玩家模型
        public OCType oc;                                                           //玩家职业
        public float radius;                                                        //模型半径
        public string accountId;                                                    //玩家账号的guid
        public string connectID;                                                    //玩家连接的ID，一个gate可以有多个玩家连接
        public int serverID;                                                        //在我的服务器的ID，如果玩家的id不变，可以直接用这段代码id
 
        /// <summary>
        /// 获得Rid的所有数据
        /// </summary>
        public void GetHeroData()
        {
            Dictionary<string, string> row = XmlManager.GetRow(XmlManager.XmlType.heroBaseTemplate, rid);
            // When no template row exists, a message naming id and rid goes out through
            // SendPackage. The method then returns before touching any field, so the previous
            // values remain.
            if (row == null)
            {
                SendPackage.SendMsg(string.Format("id{0},rid{1} is null", id, rid));
                return;
            }
            icon = row["headImg"];
            prefab = row["prefab"];
			oc = (OCType)(int.Parse(row["job"]));
			radius = float.Parse(row["radius"]);
			quality = (QualityType)(int.Parse(row["quality"]));
        }
    }
    #endregion

    #region 技能数据
    /// <summary>
    /// Skill state with a turn cooldown, where cd is the full length and cdNow counts the turns
    /// left.
    /// </summary>
    public class SkillBase
    {
        public int id;                                  //技能id   
        public int level;                               //技能当前等级     
        public string name = string.Empty;              //技能名称
        public string about = string.Empty;             //技能描述
        public string icon;                             //技能图标
        public int cd;                                  //技能生效回合
        public int cdNow;                               //剩余生效回合               
        public SkillSpecielType speciel;                //技能类型
        public int triggerSkill;

        /// <summary>
        /// 重置技能cd
        /// </summary>
        public void CDRest()
        {
            // Example: with cd at 3, cdNow becomes 3, and three CDFlow calls bring it down to 0.
            cdNow = cd;
        }

        /// <summary>
        /// 技能cd流走
        /// </summary>
        public void CDFlow()
        {
            // Nothing holds cdNow at zero here, so a fourth CDFlow after reaching 0 gives -1.
            // Callers decide readiness by reading cdNow themselves.
            --cdNow;
        }

        /// <summary>
        /// 技能cd清0
        /// </summary>
        public void CDClear()
        {
            // Makes the skill ready at once, whatever cd is.
            cdNow = 0;
        }
    }

    #endregion

    #region 小游戏
    /// <summary>
    /// Unity component base for a mini-game. It holds an end callback, which takes a
    /// SkillTriggerType and an untyped object, and the list of fighters it targets.
    /// </summary>
    public class SmallGameBase : MonoBehaviour
    {
        public delegate void endHandler(SkillTriggerType type, object f);
        public endHandler end;
        public List<FighterData> targets;
    }
    #endregion

    #region 战斗中的数据BattleData
    /// <summary>
    /// State of one battle: level info, wave counters, both sides' fighters, bonus attributes and
    /// combo skills, boss health and the report. A new instance starts with empty collections and
    /// battleIndex set to 1.
    /// </summary>
    public class BattleData
    {
        public int levelID;                                             //关卡ID
        public int difficulty;                                          //副本难度
		public string levelName;                                        //关卡名
		public string levelName2;                                       //关卡名

        public BattleType battleType;                                   //当前战斗的类型

		/// <summary>
		/// Waves are counted from 1, so the last wave is reached when battleIndex equals
		/// battleIndexMax.
		/// </summary>
		public int battleIndex = 1;                                     //第一,二,三波
		public int battleIndexMax;                                      //最大波次

        public bool again;

        public List<string> battleSites = new List<string>();           //3副本随机关卡             3个地点
        public RewardData rewardData = new RewardData();                //当前战斗的战斗奖励
        /// <summary>
        /// One entry of hurtRecord. As a struct, its default value leaves tid, hurt and lasthp
        /// null, so those lists must be created before they are filled.
        /// </summary>
        public struct recordData
        {
            public int mid;
            public int sid;
            public List<int> tid;
            public List<int> hurt;
            public List<int> lasthp;
        }
        public List<recordData> hurtRecord = new List<recordData>();

        public Dictionary<int, FighterData> allFighters = new Dictionary<int,FighterData>();       //所有的参战英雄 [fightid]
        
        #region Hero
        public int bossID;                                              //boss英雄id

        public int bossHp;                                              //boss 当前血量

        public bool bossSpeciel;

        public int bossHpMax;                                           //boss血量上限

        public ReceiveParse saveReceive;
        public BattleRecord record;                                     //战报

        public BattleShow battleShow;

        public int totalHurt;                                           //我方总伤

        public bool win;                                                //判断胜负状态

        public int nowTurn;                                             //每次战斗进行到第几回合

        public int nowFlow;                                             //英雄的流     

        public FighterData focus;                                       //点击到的战斗角色

        public Dictionary<AttributeType, float> heroAttrChange = new Dictionary<AttributeType, float>();                                            //战士加成属性列表
        public Dictionary<SkillTriggerType, List<PassiveSkillData>> heroCombo = new Dictionary<SkillTriggerType, List<PassiveSkillData>>();         //战士加连击技能组合
        public List<FighterData> hero = new List<FighterData>();
        public PetData heroPet;                                         //战士宠物
        #endregion

        #region Monster
        public Dictionary<AttributeType, float> enemyAttrChange = new Dictionary<AttributeType, float>();                                          //怪物加成属性列表
        public Dictionary<SkillTriggerType, List<PassiveSkillData>> enemyCombo = new Dictionary<SkillTriggerType, List<PassiveSkillData>>();       //怪物加连击技能组合
        /// <summary>
        /// Each inner list holds the FighterData of one enemy wave.
        /// </summary>
        public List<List<FighterData>> enemyWave = new List<List<FighterData>>();
        public List<FighterData> enemy = new List<FighterData>();
        public List<FighterData> enemyAll = new List<FighterData>();
        public PetData enemyPet;                                        //怪物宠物
        public Dictionary<string, int> battleTalk;                      //玩家对话数据
        #endregion


        /// <summary>
        /// These limits are static and mutable, so a change applies to every BattleData and lasts
        /// across battles until it is changed again.
        /// </summary>
        public static int BattleMaxTurn = 20;                           //每场战斗最大回合数
        public static float BattleMaxPower = 100f;                      //怒气上限
        public static float BattleEndHp = 20f;                          //自动退出时血量差
        public static int BattleEndPower = 10;                          //自动退出时回合数差
        public static int BattleKillPower = 60;                         //杀死奖励怒气数



    }
    #endregion
