/*
 * Checks the match rules by reaching a chapter's card select from saved values and a bot, then
 * driving the game logic directly. AtCardSelect builds that starting point and is reused by the
 * gamepad, notebook and opponent tests. Run invokes one of MMainGameLogic's non-public coroutines
 * by name and pumps the engine in 0.1-second steps, clicking dice and advancing talk until the
 * coroutine ends. The tests read private state through Build.Get and compare it with the expected
 * card, dice, round and save outcomes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using Stubs;
using UnityEngine;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class MatchRuleTests
    {
        /// <summary>
        /// The expression body calls Find on every access instead of caching, so it follows
        /// whichever scene the current session has loaded.
        /// </summary>
        internal static MMainGameLogic Logic => Find<MMainGameLogic>();

        /// <summary>A chapter scene from a save holding the given values, played to the first card select.</summary>
        internal static Session AtCardSelect(int scene, params (string, object)[] saved)
        {
            var game = StageTests.Stage(scene, saved);
            Bot.Play(game, win: true, stop: () => MMainGameLogic.currentPhase == EPhase.StartCardSelect && Logic.thinkingUI.activeSelf);
            game.Run("wait 2");
            return game;
        }

        /// <summary>Chapter 2 resumed at its second round.</summary>
        static Session AtCardSelect() => AtCardSelect(3, ("Chapter1_Round", 1));

        /// <summary>Runs one of the game logic's own coroutines to its end, answering dice picks and talk as a player.</summary>
        internal static void Run(Session game, string coroutine, params object[] args)
        {
            bool done = false;
            // Instance | NonPublic finds only non-public instance methods. A wrong name makes
            // GetMethod return null, and Invoke then throws NullReferenceException. Invoke only
            // creates the iterator; nothing runs until StartCoroutine.
            var routine = (IEnumerator)typeof(MMainGameLogic).GetMethod(coroutine, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Logic, args);
            Logic.StartCoroutine(Then(routine, () => done = true));
            // There are at most 400 steps of 0.1 seconds, so the coroutine gets about 40 seconds
            // of game time before the final assert fails.
            for (int i = 0; i < 400 && !done; i++)
            {
                // Takes the first enabled die button under DiceSelection. It is clicked only when
                // its local y lies within 1.5 of zero, and a die click takes precedence over
                // advancing talk in the same step.
                var dice = UnityEngine.Object.FindObjectsByType<MDiceButtonAddOn>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
                    .FirstOrDefault(b => b.transform.parent.name == "DiceSelection" && b.GetComponent<MVirtualButton>().enabled);
                if (dice != null && Mathf.Abs(dice.transform.localPosition.y) < 1.5f)
                    game.Run("click " + dice.name);
                else if (Find<MTalker>().Istalking != 0)
                    game.Run("key Return");
                Engine.RunSeconds(0.1f);
            }
            Assert.True(done);
        }

        static IEnumerator Then(IEnumerator routine, Action done)
        {
            // Yielding the inner IEnumerator makes Unity run it as a nested coroutine and resume
            // here only after it finishes. If it stops early or throws, done is never called and
            // Run's assert fails.
            yield return routine;
            done();
        }

        [Fact]
        public void TheHandIsFannedInItsShuffledOrder()
        {
            var game = AtCardSelect();
            var hand = Find<MPlayer>().GetHand().transform;
            Find<MPlayer>().CardShuffle();
            game.Run("wait 3");
            var slots = Enumerable.Range(0, hand.childCount).Select(i => hand.GetChild(i)).ToList();
            // The six slots named HandSlot0 to HandSlot5 must no longer be in that order. A
            // shuffle that happens to keep the identity order fails this check.
            Assert.NotEqual(Enumerable.Range(0, 6).Select(i => "HandSlot" + i), slots.Select(s => s.name));
            // Shifting by 180 and wrapping makes the angles continuous around zero: tilts of 350
            // and 10 become 170 and 190, so left-leaning cards sort before right-leaning ones. The
            // assert then requires the child order to match the sorted fan order.
            var angles = slots.Select(s => (s.localEulerAngles.z + 180) % 360).ToList();
            Assert.Equal(angles.OrderBy(a => a), angles);
        }

        [Fact]
        public void EachCardTypeBeatsTheOneBeforeItInTheCycle()
        {
            var game = AtCardSelect();
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            // Each row gives the player's type, the enemy's type and the expected score change.
            // The first three rows are wins; the last three are the same pairs reversed, scored as
            // losses.
            var cases = new[]
            {
                (ECardType.Herbivore, ECardType.Plant, 1), (ECardType.Carnivore, ECardType.Herbivore, 1), (ECardType.Plant, ECardType.Carnivore, 1),
                (ECardType.Plant, ECardType.Herbivore, -1), (ECardType.Herbivore, ECardType.Carnivore, -1), (ECardType.Carnivore, ECardType.Plant, -1),
            };
            foreach (var (mine, theirs, score) in cases)
            {
                // A real card goes into player slot 0 and enemy slot 1 before each call. The types
                // being compared come from the row, not from these cards.
                player.GetSlot(0).SetCardData(player.GetHand().ActiveHandSlots()[0].GetCard(), player.GetHand());
                enemy.GetSlot(1).SetCardData(enemy.GetHand().ActiveHandSlots()[0].GetCard(), enemy.GetHand());
                int before = (int)Build.Get(Logic, "_phaseScore");
                Run(game, "ResultCard", mine, theirs, 0, false);
                // The score is read before and after the call, so the check holds whatever score
                // the earlier rows left.
                Assert.Equal(before + score, (int)Build.Get(Logic, "_phaseScore"));
                // Emptying both slots after each row lets every row start with one card per side
                // on the table.
                player.GetSlot(0).SetDump();
                enemy.GetSlot(1).SetDump();
                player.GetCard();
                enemy.GetCard();
            }
        }

        [Fact]
        public void TheSlotOptionsFlipReturnAndSwapTheCards()
        {
            var game = AtCardSelect();
            var player = Find<MPlayer>();
            var card = player.GetHand().ActiveHandSlots()[0].GetCard();
            // Clicking a card and then LeftSlot places the card in slot 0. Reopening LeftSlot
            // offers options: FirstOption turns the card face up, and SecondOption returns it to
            // the hand and re-enables its collider.
            game.Run("click " + card.name, "wait 0.2", "click LeftSlot", "wait 0.2");
            Assert.Equal(card, player.GetSlot(0).GetCardData());
            game.Run("click LeftSlot", "wait 0.2", "click FirstOption", "wait 0.2");
            Assert.True(player.GetSlot(0).GetIsFront());
            game.Run("click LeftSlot", "wait 0.2", "click SecondOption", "wait 0.2");
            Assert.Null(player.GetSlot(0).GetCardData());
            Assert.True(card.childrenCollider.enabled);

            // In the CardChange phase, once the Bell is active, SecondOption on the left slot
            // moves its card to slot 1 and clears IsLeftSlot0 instead of returning the card.
            Bot.Play(game, win: false, stop: () => MMainGameLogic.currentPhase == EPhase.CardChange && Find<MVirtualButton>("Bell").isActiveAndEnabled);
            var left = player.GetSlot(0).GetCardData();
            game.Run("click LeftSlot", "wait 0.2", "click SecondOption", "wait 0.2");
            Assert.Equal(left, player.GetSlot(1).GetCardData());
            Assert.False(player.IsLeftSlot0);
        }

        [Fact]
        public void TheHigherDieWinsExceptThatOneBeatsSix()
        {
            var game = AtCardSelect();
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            var results = new List<string>();
            // Plays eight rolls of the crow die against the pelican die. In each roll the player
            // must win exactly when the faces read "1 : 6", and the enemy must win otherwise.
            for (int i = 0; i < 8; i++)
            {
                player.ReNewPocket();
                player.GetPocket().Insert(MDice.EDiceType.SpecialCrow);
                enemy.ReNewPocket();
                enemy.GetPocket().Insert(MDice.EDiceType.SpecialPelican);
                Run(game, "DiceRoll", "DiceRoll_Sub_BothCard");
                var winner = (MCharacter)Build.Get(Logic, "_currentDiceWinner");
                var faces = Find<MLocalText>("DiceMain").text;
                results.Add(faces);
                Assert.Equal(faces == "1 : 6" ? (MCharacter)player : enemy, winner);
            }
            // Both outcomes must appear across the eight rolls. This covers the one-beats-six case
            // and an ordinary higher-die win.
            Assert.Contains("1 : 6", results);
            Assert.Contains("1 : 2", results);
        }

        [Fact]
        public void ARoundGoesToWhoHoldsMoreThanFiveDice()
        {
            // Starts at round 1 with a round score of -1. The bot wins until round 3 begins, where
            // RoundScore restarts at 0.
            var game = StageTests.Stage(3, ("Chapter1_Round", 1), ("Chapter1_RoundScore", -1));
            Bot.Play(game, win: true, stop: () => Logic.CurrentRound == 3);
            Assert.Equal(3, Logic.CurrentRound);
            Assert.Equal(0, Logic.RoundScore);
        }

        [Fact]
        public void TheSavedChapterStateIsLoadedBackAndSavedAgainAtTheRoundStart()
        {
            // The Chapter1 key prefix goes with scene 3, the same mapping OpponentRuleTests uses,
            // where stage n runs in scene n + 2.
            var game = StageTests.Stage(3, ("Chapter1_Round", 1), ("Chapter1_RoundScore", -1), ("Chapter1_hp", 1),
                ("Chapter1_SkillDiscovered", true), ("Chapter1_HowManyDiceRoll", 4), ("Chapter1_SetWin1", 2), ("Chapter1_SkillActiveCount", 3));
            game.Run("wait 1");
            Assert.Equal(-1, Logic.RoundScore);
            Assert.Equal(1, Find<MEnemy>().hp);
            Assert.True(Find<MEnemy>().skillDiscovered);
            Assert.Equal(2, Find<MTalker>().GetConversationCount(EConvType.SetWin1));
            Assert.Equal(3, Find<MEnemy>().GetSkillCount());
            Assert.True(game.Said("[BGM] D2"));
            // Clearing the store means every value read after the wait must have been written
            // again at the round start, not left over from loading.
            MSaver.values.Clear();
            game.Run("wait 4");
            Assert.Equal(2, Logic.CurrentRound);
            Assert.Equal(1, MSaver.GetInt("Chapter1_Round"));
            Assert.Equal(-1, MSaver.GetInt("Chapter1_RoundScore"));
            Assert.Equal(1, MSaver.GetInt("Chapter1_hp"));
            Assert.Equal(4, MSaver.GetInt("Chapter1_HowManyDiceRoll"));
            Assert.True(MSaver.GetBool("Chapter1_SkillDiscovered"));
            Assert.Equal(2, MSaver.GetInt("Chapter1_SetWin1"));
            // RecentStage is 1 for scene 3, the same stage index as the Chapter1 prefix.
            Assert.Equal(1, MSaver.GetInt("RecentStage"));
        }
    }
}
