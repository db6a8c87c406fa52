/*
 * Plays whole chapters with Bot through a Session and checks where each one ends: the scene the
 * engine lands in, lines in the transcript and values saved in MSaver. A chapter's scene is its
 * zero-based index plus two, so Decider(5, 2) opens scene 7 with chapter 5's round preset to 2 and
 * its score to 0.
 */
using System.Linq;
using Stubs;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class ChapterTests
    {
        /// <summary>A chapter started at its deciding third round.</summary>
        static Session Decider(int stage, int seed) =>
            StageTests.Stage(stage + 2, seed, ($"Chapter{stage}_Round", 2), ($"Chapter{stage}_RoundScore", 0));

        [Fact]
        public void Chapter1_TheTutorialTalkDrivesTheTableThenOneRoundEndsIt()
        {
            // Bot.Play returns once the active scene changes, so scene 1 is where the won first
            // chapter leads. The saves then mark stage 0 cleared and set TempStage to 1.
            var game = new Session(2);
            Bot.Play(game, win: true);
            Assert.Equal(1, Engine.ActiveScene);
            Assert.True(game.Said("[text] NarrativeText: The lesson is over."));
            Assert.True(game.Said("[SFX] Dice_1"));
            Assert.True(MSaver.GetBool("ClearedStageNum0"));
            Assert.Equal(1, MSaver.GetInt("TempStage"));
        }

        [Fact]
        public void Chapter3_TheFoxGivesUpWhenItsSwapsKeepFailing()
        {
            // The third chapter is scene 4, and its saves are keyed Chapter2 because chapter
            // indices start at 0.
            var game = StageTests.Stage(4, ("Chapter2_Round", 1), ("Chapter2_RealizeSkill", 1), ("Chapter2_SkillDiscovered", true),
                ("Chapter2_EnemyPageOpened", true), ("Chapter2_EnemyPageCount", 1), ("Chapter2_EnemyPage_0", 2));
            var enemy = Find<MEnemy>();
            int swappedIn = 0;
            // Once the fox has swapped the cards, the player swaps them back while it chatters.
            Bot.Play(game, win: null, stop: () =>
            {
                // The hook always returns false, so it only acts between Bot's steps. swappedIn
                // allows one swap back per set, and the loop waits at most 200 × 0.1 = 20 s for
                // the enemy's free talk before clicking.
                if (MMainGameLogic.currentPhase == EPhase.CardChange && MMainGameLogic.SkillUsedThisSet
                    && swappedIn != MatchRuleTests.Logic._currentSet && Find<MVirtualButton>("Bell").isActiveAndEnabled)
                {
                    swappedIn = MatchRuleTests.Logic._currentSet;
                    for (int i = 0; i < 200 && !enemy.freeTalking; i++)
                        game.Run("wait 0.1");
                    game.Run("click LeftSlot", "wait 0.2", "click SecondOption", "wait 0.2");
                }
                return false;
            });
            Assert.True(game.Said("[text] EnemyText: What? My swap came to nothing!"));
            Assert.True(game.Said("[text] EnemyText: Enough! I give up."));
            Assert.Equal(1, Engine.ActiveScene);
            Assert.True(MSaver.GetBool("ClearedStageNum2"));
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("[exception]"));
        }

        [Fact]
        public void Chapter6_WonLeadsToTheEndingAndLostStartsAgainWithoutCounting()
        {
            var game = Decider(5, 2);
            Bot.Play(game, win: true, stop: () => Find<UnityEngine.Transform>("Ending").gameObject.activeSelf);
            Assert.True(MSaver.GetBool("ClearedStageNum5"));
            Assert.Equal(-1, MSaver.GetInt("RecentStage"));
            Assert.Equal(0, MSaver.GetInt("TempStage"));

            game = Decider(5, 2);
            // Counting more than one "[scene] 7" line keeps the Bot playing until scene 7 is
            // loaded again after the lost round.
            Bot.Play(game, win: false, stop: () => game.Lines.Count(l => l == "[scene] 7") > 1);
            Assert.Equal(7, Engine.ActiveScene);
            Assert.False(MSaver.values.ContainsKey("Chapter5_LoseCount"));
        }
    }
}
