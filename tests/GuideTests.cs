/*
 * Drives GuideManager and GuidePanel inside a Scene and counts finish events. A level guide walks
 * its steps, finishes once and does not run again. A special guide starts by its id. A level check
 * at the player's own level shows nothing, while 99 finishes without showing.
 */
using System;
using Xunit;

public class GuideTests
{
    static int finished;

    static Scene StartAs(int level)
    {
        Scene scene = new Scene();
        // A fresh random id gives each test its own player.
        NetData.playerData = new PlayerBase { id = new Random().Next(), level = level };
        // finished is static, so each test resets it before registering its counter.
        finished = 0;
        ManagerBase<GuideManager>.instance.AddEvent(GuideManager.EVENT_FINISH, ob => finished++);
        return scene;
    }

    [Fact]
    public void LevelGuideRunsItsStepsSavesAndDoesNotStartAgain()
    {
        using (Scene scene = StartAs(1))
        {
            GuideManager guide = ManagerBase<GuideManager>.instance;
            guide.GuideCheck(GuideManager.GuideType.Level, 2);
            Assert.True(UIBase<GuidePanel>.instance.IsShow());
            Assert.Contains("LeftTalk: Welcome, hero.", scene.Log);
            // Each Next moves one step, and the button step logs its path parameter.
            UIBase<GuidePanel>.instance.Next();
            Assert.Contains("Button: UIRoot/MainPanel/ButtonHero", scene.Log);
            UIBase<GuidePanel>.instance.Next();
            Assert.Contains("RightTalk: Now open your heroes.", scene.Log);
            Assert.Equal(0, finished);
            UIBase<GuidePanel>.instance.Next();
            Assert.Equal(1, finished);
            Assert.False(UIBase<GuidePanel>.instance.IsShow());

            // Checking the same value again must not replay a guide that already finished.
            guide.GuideCheck(GuideManager.GuideType.Level, 2);
            Assert.False(UIBase<GuidePanel>.instance.IsShow());
            Assert.Equal(1, finished);
        }
    }

    [Fact]
    public void SpecielGuideStartsByItsId()
    {
        using (Scene scene = StartAs(1))
        {
            ManagerBase<GuideManager>.instance.GuideCheck(GuideManager.GuideType.Speciel, 2);
            Assert.True(UIBase<GuidePanel>.instance.IsShow());
            Assert.Contains("RightTalk: A special event begins.", scene.Log);
        }
    }

    [Fact]
    public void GuideStopsAtItsLevelAndAValueWithoutGuideFinishes()
    {
        using (StartAs(5))
        {
            ManagerBase<GuideManager>.instance.GuideCheck(GuideManager.GuideType.Level, 5);
            Assert.False(UIBase<GuidePanel>.instance.IsShow());
            Assert.Equal(0, finished);

            ManagerBase<GuideManager>.instance.GuideCheck(GuideManager.GuideType.Level, 99);
            Assert.False(UIBase<GuidePanel>.instance.IsShow());
            Assert.Equal(1, finished);
        }
    }
}
