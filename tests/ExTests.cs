/*
 * Plays the EX chapters from the EX room and checks the tools they add: the reasoning notebook
 * opened with Q, the staff item page and the finale's choice of staff. Each test builds a scene
 * through StageTests or AtExCardSelect, mixes scripted clicks and waits from Session.Run with
 * Bot.Play, and reads results from active objects, the transcript, MSaver and Steam achievements.
 */
using System.Linq;
using Host;
using Steamworks;
using Stubs;
using UnityEngine;
using Xunit;
using static Tests.MatchRuleTests;
using static Tests.TitleTests;

namespace Tests
{
    public class ExTests
    {
        [Fact]
        public void AnExChapterIsPlayedFromTheExRoomToItsWinAndBack()
        {
            var game = StageTests.Stage(8, ("ClearedStageNum5", true), ("ClearedStageNum6", true), ("TempStagePart2", 1));
            // Clicking Enter in scene 8 loads scene 10, the EX chapter whose win saves
            // ClearedStageNum7. Winning it returns to scene 8 with the staff length at 3 and
            // TempStagePart2 moved on to 2.
            game.Run("wait 1.5", "click Enter", "wait 1.5");
            Assert.Equal(10, Engine.ActiveScene);
            Bot.Play(game, win: true);
            Assert.Equal(8, Engine.ActiveScene);
            Assert.True(game.Said("NarrativeText: The fox hands over its staff."));
            Assert.True(MSaver.GetBool("ClearedStageNum7"));
            Assert.Equal(3, MSaver.GetInt("StaffFullLength"));
            Assert.Equal(2, MSaver.GetInt("TempStagePart2"));
        }
    

        /// <summary>An EX chapter from its start to the first card select.</summary>
        internal static Session AtExCardSelect(int stage, params (string, object)[] saved) => AtCardSelect(stage + 3, saved);

        /// <summary>
        /// Uses activeInHierarchy, so an object under a hidden parent counts as hidden.
        /// </summary>
        static bool Active(string name) => Find<Transform>(name).gameObject.activeInHierarchy;

        [Fact]
        public void TheReasoningNotebookMarksItemsAndJudgesTheGuess()
        {
            var game = AtExCardSelect(8);
            // Each click on an item steps its mark from O to X to none. The answer button is off
            // while the X is set and on again after Item0 is clicked.
            game.Run("key Q", "wait 0.2", "click Item2", "wait 0.1");
            Assert.True(Active("Item2O"));
            game.Run("click Item2", "wait 0.1");
            Assert.True(Active("Item2X") && !Active("Item2O"));
            Assert.False(Find<MVirtualButton>("Answer").enabled);
            game.Run("click Item2", "wait 0.1", "click Item0", "wait 0.1");
            Assert.False(Active("Item2X") || Active("Item2O"));
            Assert.True(Find<MVirtualButton>("Answer").enabled);
            game.Run("click Answer", "wait 1");
            // Answering with Item0 marked in the first set is judged wrong. The Bot then plays
            // until a second "[scene] 11" line shows that scene 11 was loaded again.
            Assert.True(Find<Animator>("Answer").GetCurrentAnimatorStateInfo(0).IsName("Answer_FailedStart"));
            Assert.True(game.Said("[Answer] AnswerWrong"));
            Bot.Play(game, win: true, stop: () => game.Lines.Count(l => l == "[scene] 11") > 1);
            Assert.True(game.Said("NarrativeText: Your guess was wrong."));

            game = AtExCardSelect(8);
            // With the set counter moved to 2, marking only Item2 and answering is judged right.
            // The won chapter then returns to scene 8 and grants the achievement.
            Build.Set(Logic, "_currentSet", 2);
            game.Run("key Q", "wait 0.2", "click Item2", "wait 0.1", "click Answer", "wait 1");
            Assert.True(Find<Animator>("Answer").GetCurrentAnimatorStateInfo(0).IsName("Answer_SuccessStart"));
            Assert.True(game.Said("[Answer] AnswerRight"));
            Bot.Play(game, win: true);
            Assert.True(game.Said("EnemyText: You saw through my staff."));
            Assert.Equal(8, Engine.ActiveScene);
            Assert.True(MSaver.GetBool("ClearedStageNum8"));
            Assert.True(SteamUserStats.GetAchievement("DiceEater_Eagle_2_I", out bool achieved) && achieved);
        }

        [Fact]
        public void AnAnswerAfterTheBellAndTheStaffPageInCardChangeTakeEffect()
        {
            // EX stage 6 is scene 9. The answer is given after the bell has rung and five seconds
            // have passed, and it still counts.
            var game = AtExCardSelect(6);
            game.Run("click Card0", "wait 0.2", "click LeftSlot", "wait 0.2", "click Card2", "wait 0.2", "click RightSlot", "wait 0.2",
                "click Bell", "wait 5", "key Q", "wait 0.5", "click Item0", "wait 0.2", "click Answer", "wait 3");
            Assert.True(game.Said("EnemyText: You saw through my staff."));
            Bot.Play(game, win: true);
            Assert.Equal(8, Engine.ActiveScene);
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("[exception]"));

            game = AtExCardSelect(7, ("StaffFullLength", 5));
            bool InCardChange() => MMainGameLogic.currentPhase == EPhase.CardChange && Find<MVirtualButton>("Bell").isActiveAndEnabled;
            Bot.Play(game, win: true, stop: InCardChange);
            game.Run("click Staff", "wait 0.5", "click StaffItemPageRight", "wait 0.5", "click StaffItemPageRight", "wait 0.5",
                "click StaffItemPageRight", "wait 0.5", "click StaffItemPageUse", "wait 0.2");
            Assert.Equal(3, Find<MPlayer>().posterLeft.Max());
            Assert.False(Active("StaffItemPage"));
            int set = Logic._currentSet;
            // Plays on to a later set's card change. The Staff button shows again, yet clicking it
            // no longer opens the item page.
            Bot.Play(game, win: true, stop: () => Logic._currentSet > set && InCardChange());
            Assert.True(Active("Staff"));
            game.Run("click Staff", "wait 0.5");
            Assert.False(Active("StaffItemPage"));
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("[exception]"));
        }

        [Fact]
        public void TheStaffPageBrowsesTheItemsAndUsesOne()
        {
            var game = AtExCardSelect(7, ("StaffFullLength", 5));
            game.Run("click Staff", "wait 0.5");
            Assert.True(Active("StaffItemPage"));
            Assert.Equal("Glove", Find<MLocalText>("StaffItemPageItemName").text);
            game.Run("key W", "wait 0.2");
            Assert.False(Active("StaffItemPage"));

            game.Run("click Staff", "wait 0.5", "click StaffItemPageRight", "wait 0.5", "click StaffItemPageRight", "wait 0.5", "click StaffItemPageRight", "wait 0.5");
            // Three page turns from Glove at index 0 give StaffIndex 3, the Poster.
            Assert.Equal(3, MSaver.GetInt("StaffIndex"));
            Assert.Equal("Poster", Find<MLocalText>("StaffItemPageItemName").text);
            game.Run("click StaffItemPageUse", "wait 0.2");
            Assert.Equal(3, Find<MPlayer>().posterLeft.Max());
            Assert.False(Active("StaffItemPage"));
            Assert.False(Active("Staff"));
            // Using an item leaves the game's time scale at 1.
            Assert.Equal(1, MSettingApplier.timeScale);
        }

        [Fact]
        public void TheFinalesWrongStaffsLeadToTheRetrySceneOrTheTitle()
        {
            var game = StageTests.Stage(16, ("StaffFullLength", 5));
            Bot.Play(game, win: true, stop: () => Find<Transform>("FinalStaffPageUse").gameObject.activeInHierarchy);
            // Four page turns and then Use lead to a retry, so scene 16 loads a second time.
            game.Run("click FinalStaffPageRight", "wait 0.3", "click FinalStaffPageRight", "wait 0.3", "click FinalStaffPageRight", "wait 0.3",
                "click FinalStaffPageRight", "wait 0.3", "click FinalStaffPageUse", "wait 2");
            Assert.Equal(2, game.Lines.Count(l => l == "[scene] 16"));

            game = StageTests.Stage(16, ("StaffFullLength", 5));
            Bot.Play(game, win: true, stop: () => Find<Transform>("FinalStaffPageUse").gameObject.activeInHierarchy);
            // One page turn and then Use picks a wrong staff that ends at the title and never
            // reaches scene 8. EndingTests uses the first staff, with no page turn, for the true
            // ending.
            game.Run("click FinalStaffPageRight", "wait 0.3", "click FinalStaffPageUse");
            Bot.Play(game, win: true);
            Assert.True(game.Said("EnemyText: Wrong staff. The game goes on forever."));
            Assert.Equal(0, Engine.ActiveScene);
            Assert.DoesNotContain("[scene] 8", game.Lines);
        }
    }
}
