/*
 * One test a job of shared/JOBS.md, each started the way a player starts it: boot, then the
 * start's commands through the driver.
 */
using Xunit;

namespace Tests
{
    public class JobTests
    {
        [Fact]
        public void Job01_LaunchShowsTitleWithTapToStart()
        {
            var game = Play.Title();

            string screen = game.Show();
            Assert.Contains("TitleSceneMaker", screen);
            Assert.Contains("[playing TapStartLoop]", screen);
            Assert.Empty(game.Errors);
        }

        [Fact]
        public void Job02_TapOnTitleOpensHomeWithMapHeaderAndTutorial()
        {
            var game = Play.Home();

            Assert.Equal("160/160", game.Text("HomeSceneMaker/homeCanvas/statusHeaderUI/StanimaText"));
            Assert.Equal("沖縄県", game.Text("HomeSceneMaker/homeCanvas/selectCityScrollViewUI/content/0/0"));
            Assert.NotNull(game.Find("HomeSceneMaker/homeCanvas/selectCityScrollViewUI/TutorialUI(Clone)"));
            Assert.Empty(game.Errors);
        }
    }
}
