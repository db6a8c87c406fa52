/*
 * Wins the last chapter's deciding round and follows the ending, the credits and the return to the
 * title scene. It then wins the finale at scene 16 with the first staff and checks that ending and
 * its achievement.
 */
using Steamworks;
using Stubs;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class EndingTests
    {
        [Fact]
        public void TheLastWinPlaysTheEndingThenTheCreditsThenTheTitle()
        {
            // Scene 7 with chapter 5's round at 2 and score at 0 is the same deciding round that
            // ChapterTests.Decider(5, 2) builds.
            var game = StageTests.Stage(7, 2, ("Chapter5_Round", 2), ("Chapter5_RoundScore", 0));
            Bot.Play(game, win: true, stop: () => Find<Credit>() != null && Find<Credit>().isActiveAndEnabled);
            Assert.True(game.Said("EndingText: The snake lies still."));
            Assert.True(game.Said("EndingText2: You walk out into the light."));
            Assert.Equal("Dice and cards\nArt\nTesting\n", Find<Credit>().text.text);
            Assert.Equal("Story and design\nMusic\nLocalization\n", Find<Credit>().text2.text);
            Assert.Equal("Programming\nSound\nThank you for playing\n", Find<Credit>().text3.text);
            // Twelve seconds after the credits show, the title scene 0 is active.
            game.Run("wait 12");
            Assert.Equal(0, Engine.ActiveScene);
            Assert.Equal(0, MSaver.GetInt("TempStage"));

            game = StageTests.Stage(16, ("StaffFullLength", 5));
            Bot.Play(game, win: true, stop: () => Find<UnityEngine.Transform>("FinalStaffPageUse").gameObject.activeInHierarchy);
            game.Run("click FinalStaffPageUse");
            Bot.Play(game, win: true);
            Assert.True(game.Said("EndingText: The snake's staff falls from its hand."));
            Assert.Equal(0, Engine.ActiveScene);
            Assert.True(SteamUserStats.GetAchievement("DiceEater_2_End", out bool achieved) && achieved);
        }
    }
}
