/*
 * Checks that a launch opens the Menu without a new-game button, and that entering the Game scene
 * keeps the same GameManager while the ad and analytics managers are live.
 */
using Xunit;

namespace Game.Tests
{
    public class LaunchTests : Play
    {
        [Fact]
        public void LaunchShowsMenuWithoutNewGameAndKeepsManagersIntoGame()
        {
            Assert.Equal("Menu", host.SceneName);
            Assert.Contains("[play] [sound on]", host.Screen());
            Assert.DoesNotContain("[new game]", host.Screen());

            GameManager manager = GameManager.instance;
            host.Run("click play");
            Assert.Equal("Game", host.SceneName);
            Assert.True(manager == GameManager.instance && manager);
            Assert.True(AdManager.instance && AnalyticsManager.instance);
        }
    }
}
