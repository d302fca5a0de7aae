/*
 * Checks the state the first frame leaves: managers created, tables loaded, the game connected to
 * the test listener, and the connect and guide panels hidden.
 */
using System.Collections.Generic;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartCreatesManagersLoadsTablesAndConnects()
    {
        using (Scene scene = new Scene())
        {
            Assert.Equal(5, GameControl.managerList.Count);
            Assert.Contains(scene.Net, GameControl.managerList);
            Assert.Same(GameControl.instance.gameObject, ManagerBase<XmlManager>.instance.gameObject);
            // Proves the language table loaded during start.
            Assert.Equal("The connection was lost.", GameYTools.GetLanguage(-20144));
            Assert.True(NetData.Connected);
            Assert.True(scene.peer.Connected);
            Assert.False(UIBase<ConnectPanel>.instance.IsShow());
            Assert.False(UIBase<GuidePanel>.instance.IsShow());
        }
    }
}
