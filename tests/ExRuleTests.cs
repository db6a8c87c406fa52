/*
 * Checks the EX opponent's rules one at a time by calling MCommonEnemy methods directly at an EX
 * card select, instead of playing whole rounds. Belief writes the player's card types that the
 * enemy believes in. Place runs the enemy's card placement as a coroutine on the game's own clock.
 */
using System.Collections;
using System.Linq;
using Host;
using Xunit;
using static Tests.ExTests;
using static Tests.TitleTests;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ExRuleTests
    {
        static void Belief(MEnemy enemy, ECardType left, ECardType right)
        {
            // GetSetMethod(true) also returns a setter that is not public, so the belief can be
            // written from outside.
            typeof(MEnemy).GetProperty("playerSlot0Type").GetSetMethod(true).Invoke(enemy, new object[] { left });
            typeof(MEnemy).GetProperty("playerSlot1Type").GetSetMethod(true).Invoke(enemy, new object[] { right });
        }

        [Fact]
        public void TheOpponentSwapsItsCardsOnlyWhenItsBeliefSaysTheSameSideWins()
        {
            AtExCardSelect(7);
            var enemy = Find<MCommonEnemy>();
            // By the asserts below: with Plant believed on the player's left, Carnivore then
            // Herbivore stays put, while Herbivore then Carnivore swaps. With nothing believed, it
            // does not swap.
            Belief(enemy, ECardType.Plant, ECardType.Unknown);
            enemy.SetMyCard(ECardType.Carnivore, ECardType.Herbivore);
            Assert.False(enemy.ChangeOrNoted());
            enemy.SetMyCard(ECardType.Herbivore, ECardType.Carnivore);
            Assert.True(enemy.ChangeOrNoted());
            Belief(enemy, ECardType.Unknown, ECardType.Carnivore);
            enemy.SetMyCard(ECardType.Carnivore, ECardType.Plant);
            Assert.True(enemy.ChangeOrNoted());
            Belief(enemy, ECardType.Unknown, ECardType.Unknown);
            Assert.False(enemy.ChangeOrNoted());
        }

        [Fact]
        public void TheOpponentPlacesTheCardsThatBeatWhatItBelieves()
        {
            var game = AtExCardSelect(7);
            var enemy = Find<MCommonEnemy>();
            Belief(enemy, ECardType.Plant, ECardType.Carnivore);
            Place(game, enemy);
            Assert.Equal(ECardType.Herbivore, enemy.GetRightCard().GetCardType());
            Assert.Equal(ECardType.Plant, enemy.GetLeftCard().GetCardType());
            Assert.Equal(enemy.GetRightCard().GetCardType(), enemy.putedCard[1]);

            // A hand of three without a Herbivore, the card that beats a believed Plant, or a type
            // that may be drawn when nothing is believed
            foreach (bool believes in new[] { true, false })
            {
                game = AtExCardSelect(7);
                enemy = Find<MCommonEnemy>();
                if (believes)
                    Belief(enemy, ECardType.Plant, ECardType.Herbivore);
                // Removing every Herbivore and keeping three cards gives a hand in which the reply
                // to a believed Plant cannot be placed.
                enemy.playerHadThisTurn = enemy.playerHadThisTurn.Where(c => c.GetCardType() != ECardType.Herbivore).Take(3).ToList();
                Place(game, enemy);
                Assert.NotEqual(enemy.GetLeftCard().GetCardType(), enemy.GetRightCard().GetCardType());
            }
        }

        static void Place(Session game, MCommonEnemy enemy)
        {
            bool done = false;
            // done becomes true only after CardReadyStage has finished. If it is still false after
            // 2.5 s of game time, placing took longer than that.
            enemy.StartCoroutine(Then(enemy.CardReadyStage(), () => done = true));
            game.Run("wait 2.5");
            Assert.True(done);
        }

        static IEnumerator Then(IEnumerator routine, System.Action done)
        {
            // Yielding the routine runs it nested, and execution resumes here only when it ends.
            yield return routine;
            done();
        }

        [Fact]
        public void APosterOnTheOpponentsSideMakesItRollSix()
        {
            AtExCardSelect(8);
            var enemy = Find<MCommonEnemy>();
            enemy.StartDiceSelection();
            Assert.Equal(6, enemy.RolltheDice());
            // With the staff items cleared and the pocket refilled with a single SpecialCrow, the
            // roll here is 1, which matches the mean of 1 that Bot gives that die.
            enemy.havedStaff.Clear();
            enemy.GetPocket().Renew();
            enemy.GetPocket().Insert(MDice.EDiceType.SpecialCrow);
            enemy.StartDiceSelection();
            Assert.Equal(1, enemy.RolltheDice());
        }

        [Fact]
        public void TheClockMarksANoteAndWaitsTwoSetsBeforeItsNextUse()
        {
            AtExCardSelect(7);
            var enemy = Find<MCommonEnemy>();
            Build.Set(enemy, "clockCoolTime", 0);
            enemy.UseClockSkill();
            Assert.True(enemy.faith && enemy.noteNotChecked && enemy.clockUsedThisSet);
            Assert.Single(Object.FindObjectsByType<MMapButton>(UnityEngine.FindObjectsInactive.Exclude, UnityEngine.FindObjectsSortMode.None),
                b => b.ChangedBySkill && b.GetType() == typeof(MMapButton));
            // The cooldown is 2 after use, 1 after one SetOver and 0 after two more, so it stops
            // at 0 instead of going below.
            Assert.Equal(2, (int)Build.Get(enemy, "clockCoolTime"));
            enemy.SetOver();
            Assert.Equal(1, (int)Build.Get(enemy, "clockCoolTime"));
            enemy.SetOver();
            enemy.SetOver();
            Assert.Equal(0, (int)Build.Get(enemy, "clockCoolTime"));
        }
    }
}
