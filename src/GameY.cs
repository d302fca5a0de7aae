/*
 * Shared game enums. Most declare no members, and those that do start at 1, except SkillMoveType
 * and GameState, whose only members are 0.
 */
namespace GameY
{
    /// <summary>
    /// Mark and Triggle follow Attr as 2 and 3.
    /// </summary>
    public enum BuffType { Attr = 1, Mark, Triggle }
    public enum AttributeType { }
    public enum SkillTriggerType { }
    public enum SkillSpecielType { DeadCall = 1 }
    public enum SkillTargetType { Enemy = 1 }
    public enum SkillTargetRange { }
    public enum SkillType { }
    public enum SkillAIType { }
    public enum Act { }
    public enum SkillMoveType { None }
    public enum CameraBack { }
    public enum SkillShowType { }
    public enum CameraType { }
    public enum GameState { Login }
    public enum OCType { }
    public enum QualityType { }
    public enum FighterType { Hero = 1 }
    public enum BattleType { }
}
