//战斗数据BattleData中持有的类型
public class PetData { }
public class RewardData { }
public class BattleRecord { }
public class BattleShow { }
