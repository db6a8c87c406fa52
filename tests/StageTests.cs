/*
 * Plays chapter scenes with clicks, keys, waits and Bot, and reads the Session transcript to check
 * the opening talk, the talk system, a choice branch, continuing from a save, and how a match
 * ends. Stage builds a session from prepared save values and restarts it in the requested scene.
 * Find comes from TitleTests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Steamworks;
using Stubs;
using Xunit;

namespace Tests
{
    public class StageTests
    {
        /// <summary>A chapter scene started from a save that holds the given values.</summary>
        internal static Session Stage(int scene, params (string key, object value)[] saved) => Stage(scene, 1, saved);

        /// <summary>
        /// Every value is saved as a string through ToString, so any type can be passed. Write must
        /// come before Restart, because the restart resets the statics and reads only what is in
        /// the save folder. The seed goes on to Random.InitState.
        /// </summary>
        internal static Session Stage(int scene, int seed, params (string key, object value)[] saved)
        {
            var game = new Session();
            foreach (var (key, value) in saved)
                MSaver.SaveString(key, value.ToString());
            MSaver.instance.Write();
            return game.Restart(scene, seed);
        }

        [Fact]
        public void TheOpeningTalkGoesOnByKeysOrIsSkippedThenRoundOneStarts()
        {
            // Scene 3 starts with its opening talk, and its lines appear one at a time: after 3 s
            // only the first is shown, and Return or E moves on to the next.
            var game = new Session(3);
            game.Run("wait 3");
            Assert.True(game.Said("OpeningText: The room smells of old paper and dice."));
            Assert.False(game.Said("OpeningText: A table waits"));
            game.Run("key Return", "wait 1.5");
            Assert.True(game.Said("OpeningText: A table waits, with two cards for each player."));
            game.Run("key E", "wait 1.5");
            Assert.True(game.Said("OpeningText: Win the dice, and you may leave."));

            game = new Session(3);
            // Skip ends the opening, so its second line never shows. The Return presses that
            // follow let the first round start with its banner, and the toast is hidden.
            game.Run("wait 3", "click Skip", "wait 3", "key Return", "wait 1", "key Return", "wait 1", "key Return", "wait 1", "key Return", "wait 4");
            Assert.False(game.Said("OpeningText: A table waits"));
            Assert.True(game.Said("RoundSub: Round start"));
            Assert.False(TitleTests.Find<UnityEngine.Transform>("OpeningToast").gameObject.activeInHierarchy);
            Assert.Equal(1, TitleTests.Find<MMainGameLogic>().CurrentRound);
        }

        [Fact]
        public void TheTalkShowsItsLinesInOrderAndItsCommandsTakeEffect()
        {
            var game = new Session(3);
            // The talk's commands turn the spotlight: its x angle is 65 after the skip and 5 by
            // the time the narrative line shows.
            game.Run("wait 3", "click Skip", "wait 0.5");
            var spot = TitleTests.Find<UnityEngine.Transform>("SpotLight");
            Assert.Equal(65, spot.localEulerAngles.x, 1);
            game.Run("wait 3");
            Assert.True(game.Said("NarrativeText: A monkey steps out of the dark."));
            Assert.Equal(5, spot.localEulerAngles.x, 1);
            Assert.False(game.Said("EnemyText: Welcome."));
            // The enemy's first line waits for the Barrier click, and each Return brings up the
            // next line.
            game.Run("click Barrier", "wait 1.5");
            Assert.True(game.Said("EnemyText: Welcome. Sit down and play with me."));
            Assert.False(game.Said("EnemyText: Two cards each set."));
            game.Run("key Return", "wait 1.5");
            Assert.True(game.Said("EnemyText: Two cards each set. Beat mine and take my dice."));
            game.Run("key Return", "wait 4");
            // Istalking returns to 0 once the talk is over and the round starts.
            Assert.Equal(0, TitleTests.Find<MTalker>().Istalking);
            Assert.True(game.Said("RoundSub: Round start"));

            // The same talk a second time is styled once
            game.Run("click Mask", "wait 1", "key Return", "wait 1", "click Mask", "wait 1");
            // A single colour tag wraps the line, not one tag per time the talk was shown.
            Assert.Equal("<color=#EFE9A1>Hands off my mask.</color>", TitleTests.Find<TMPro.TMP_Text>("EnemyText").text);

            // A row with an empty type column, or with nothing past its type, is skipped
            var talker = TitleTests.Find<MTalker>();
            // The talk text is tab-separated, with the type in its first column. The textAsset
            // field is replaced, and ConversationInitialize is called by reflection to rebuild the
            // private conversation map from it. Assert.Single shows that only the last, complete
            // row becomes a TouchMask conversation.
            talker.Set("textAsset", new UnityEngine.TextAsset("\tmonkey\tIdle\nTouchMask\nTouchMask\t\t\nTouchMask\tmonkey\tIdle\t\t\t\t\t\t\tMine.\n"));
            typeof(MTalker).GetMethod("ConversationInitialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(talker, null);
            Assert.Single(((Dictionary<EConvType, List<MTalker.Conversation>>)Build.Get(talker, "conversation"))[EConvType.TouchMask]);
        }

        [Fact]
        public void TheSnakesQuestionEndsTheChapterWithTheGloveOrTheMatchGoesOn()
        {
            // Each choice gets a fresh scene 7. Choice 1 takes the glove, loads scene 1 and saves
            // HaveGlove. Choice 2 keeps the match going in scene 7. In neither case is
            // ClearedStageNum5 set.
            foreach (int choice in new[] { 2, 1 })
            {
                var game = new Session(7);
                Bot.Play(game, win: true, stop: () => TitleTests.Find<UnityEngine.Transform>("SelectionUI").gameObject.activeSelf);
                Assert.True(game.Said("EnemyText: Will you stop here, take my glove and go?"));
                game.Run("click Select" + choice, "wait 1");
                // Play then goes on until the fourth set's banner, which gives choice 2 a match to
                // continue in.
                Bot.Play(game, win: true, stop: () => game.Said("WaveSub: Set 4"));
                Assert.Equal(choice == 1, game.Said("EnemyText: Then take this glove."));
                Assert.Equal(choice == 1 ? 1 : 7, Engine.ActiveScene);
                Assert.Equal(choice == 1, MSaver.GetBool("HaveGlove"));
                Assert.False(MSaver.GetBool("ClearedStageNum5"));
            }
        }

        [Fact]
        public void ContinueOpensTheSavedChapterAtTheSavedRoundWithoutItsOpening()
        {
            var game = new Session(3);
            Bot.Play(game, win: true, stop: () => TitleTests.Find<MMainGameLogic>().CurrentRound == 2);
            // In round 2 the saved round is 1, so the save holds the last finished round. On
            // Continue, that round plus one is the round played.
            Assert.Equal(1, MSaver.GetInt("Chapter1_Round"));
            int setWins = MSaver.GetInt("Chapter1_SetWin1");
            game = game.Restart();
            game.Run("wait 14", "click Card3", "wait 2");
            Assert.Equal(3, Engine.ActiveScene);
            game.Run("wait 4");
            Assert.False(game.Said("OpeningText:"));
            Assert.Equal(2, TitleTests.Find<MMainGameLogic>().CurrentRound);
            // The talker's SetWin1 count is restored from the saved Chapter1_SetWin1 value.
            Assert.Equal(setWins, TitleTests.Find<MTalker>().GetConversationCount(EConvType.SetWin1));
        }

        [Fact]
        public void AMatchWonInItsLastRoundRunsTheWinCommandsAndLeavesForTheRoom()
        {
            // From the continue rule above, a saved round of 2 means the third round, the last,
            // plays next. The saved round score decides how the match ends.
            var game = Stage(3, ("Chapter1_Round", 2), ("Chapter1_RoundScore", 1));
            Bot.Play(game, win: true);
            Assert.Equal(1, Engine.ActiveScene);
            Assert.True(game.Said("[text] EnemyText: You beat me. Take the dice and go."));
            Assert.True(MSaver.GetBool("ClearedStageNum1"));
            Assert.True(MSaver.GetBool("SpecialDice3") && MSaver.GetBool("SpecialDice4"));
            Assert.True(SteamUserStats.GetAchievement("DiceEater_MonkeyHunter", out bool achieved) && achieved);
        }

        [Fact]
        public void AMatchLostInItsLastRoundCountsTheLossAndRestartsTheChapter()
        {
            var game = Stage(3, ("Chapter1_Round", 2), ("Chapter1_RoundScore", -1));
            // The transcript logs one "[scene] 3" line per load of that scene. The first comes
            // from the restart in Stage, so a second one marks the chapter's reload after the
            // loss.
            Bot.Play(game, win: false, stop: () => game.Lines.Count(l => l == "[scene] 3") > 1);
            Assert.Equal(3, Engine.ActiveScene);
            Assert.Equal(2, game.Lines.Count(l => l == "[scene] 3"));
            Assert.Equal(1, MSaver.GetInt("Chapter1_LoseCount"));
            Assert.True(game.Said("[text] NarrativeText: You sit down to try again."));
        }
    }
}
