using System.Linq;
using RAD_Infinitum.Screens;
using TalmeVo.Framework.ScreenManagement;
using Xunit;

namespace RADInfinitum.Tests.Game
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture _game;

        public StartTests(GameFixture game)
        {
            _game = game;
        }

        [Fact]
        public void TheGameStartsWithTheSplashOverTheBackground()
        {
            _game.Frames(3);
            GameScreen[] screens = _game.Run(() => ScreenManager.GetScreens());
            Assert.IsType<MainBackground>(screens[0]);
            Assert.IsType<StartSplash>(screens.Last());
        }
    }
}
