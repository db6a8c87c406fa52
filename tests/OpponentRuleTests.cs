/*
 * Checks each chapter opponent's skill: when discovery fires and is saved, how the fox swaps
 * cards, the eagle owl's dice against the crow die, the wolf reading placed cards, and where the
 * snake's mana shows. Each test reaches card select with MatchRuleTests.AtCardSelect, where stage
 * n uses scene n + 2 and keys prefixed Chapter{n}. The tests then call enemy methods directly or
 * run game logic coroutines through MatchRuleTests.Run. Deal fills both table slots on each side
 * before the card-based skills are tried.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using static Tests.MatchRuleTests;
using static Tests.TitleTests;

namespace Tests
{
    public class OpponentRuleTests
    {
        /// <summary>Puts the first cards of each hand on the table, face down.</summary>
        static void Deal(MPlayer player, MEnemy enemy)
        {
            for (int i = 0; i < 2; i++)
            {
                player.GetSlot(i).SetCardData(player.GetHand().ActiveHandSlots()[0].GetCard(), player.GetHand());
                enemy.GetSlot(i).SetCardData(enemy.GetHand().ActiveHandSlots()[0].GetCard(), enemy.GetHand());
            }
        }

        /// <summary>
        /// Each row gives the stage, the preset reversed-card streak, and whether the win discovers
        /// the skill. Stage 1 needs a streak of 2, while stages 2 and 4 discover the skill with a
        /// streak of 1.
        /// </summary>
        [Theory]
        [InlineData(1, 1, false)]
        [InlineData(1, 2, true)]
        [InlineData(2, 1, true)]
        [InlineData(4, 1, true)]
        public void TheSkillIsDiscoveredByAWinAfterEnoughReversedSetsAndKept(int stage, int reversed, bool discovered)
        {
            var game = AtCardSelect(stage + 2, ($"Chapter{stage}_Round", 1));
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            Deal(player, enemy);
            Build.Set(Logic, "_continousReverseCard", reversed);
            // Herbivore over Plant is a player win under the card cycle checked in MatchRuleTests.
            Run(game, "ResultCard", ECardType.Herbivore, ECardType.Plant, 0, false);
            Assert.Equal(discovered, enemy.skillDiscovered);
            // Only the "NarrativeText: The " prefix is matched, so any narration starting that way
            // counts as the discovery line.
            Assert.Equal(discovered, game.Said("NarrativeText: The " ));
            // LateSave writes the state, so the discovery is checked in the save as well as on the
            // enemy.
            Logic.LateSave();
            Assert.Equal(discovered, MSaver.GetBool($"Chapter{stage}_SkillDiscovered"));
        }

        [Fact]
        public void TheFoxSwapsTheCardsAfterPlacementUnlessOneIsShown()
        {
            var game = AtCardSelect(4, ("Chapter2_Round", 1));
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            Deal(player, enemy);
            var mine = new[] { player.GetLeftCard().GetCardType(), player.GetRightCard().GetCardType() };
            var theirs = new[] { enemy.GetLeftCard().GetCardType(), enemy.GetRightCard().GetCardType() };
            string sculpture0 = Find<MMapButton>("Sculpture0").GetMemoData();
            // Using the skill exchanges the cards between the sides in left/right order.
            // Sculpture1's memo takes Sculpture0's text, and the skill count becomes 1.
            Assert.True(enemy.SkillCheckAndUse(2, player));
            Assert.Equal(theirs, new[] { player.GetLeftCard().GetCardType(), player.GetRightCard().GetCardType() });
            Assert.Equal(mine, new[] { enemy.GetLeftCard().GetCardType(), enemy.GetRightCard().GetCardType() });
            Assert.Equal(sculpture0, Find<MMapButton>("Sculpture1").GetMemoData());
            Assert.Equal(1, enemy.GetSkillCount());

            // Once player slot 0 is reversed, the skill declines and the count stays at 1.
            player.GetSlot(0).Reverse();
            Assert.False(enemy.SkillCheckAndUse(4, player));
            Assert.Equal(1, enemy.GetSkillCount());
        }

        [Fact]
        public void TheEagleOwlAlwaysRollsSixAndTheCrowDieFindsItOut()
        {
            var game = AtCardSelect(5, ("Chapter3_Round", 1));
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            // Two rolls, each with a fresh crow die. Both must read "1 : 6" with the player
            // winning, by the one-beats-six rule.
            for (int roll = 0; roll < 2; roll++)
            {
                player.ReNewPocket();
                player.GetPocket().Insert(MDice.EDiceType.SpecialCrow);
                Run(game, "DiceRoll", "DiceRoll_Sub_BothCard");
                Assert.Equal("1 : 6", Find<MLocalText>("DiceMain").text);
                Assert.Equal(player, (MCharacter)Build.Get(Logic, "_currentDiceWinner"));
            }
            Assert.True(enemy.skillDiscovered);
            Assert.True(game.Said("NarrativeText: The eagle owl's die always shows six."));
            // Once the skill is discovered, putting out a die against the enemy yields the crow
            // die.
            Assert.Equal(MDice.EDiceType.SpecialCrow, player.PutOutDice(enemy).Type);
        }

        [Fact]
        public void TheWolfReadsThePlacedCardsUntilItsChangedNoteIsChecked()
        {
            var game = AtCardSelect(6, ("Chapter4_Round", 1));
            var player = Find<MPlayer>();
            var enemy = Find<MEnemy>();
            Deal(player, enemy);
            Assert.True(enemy.SkillCheckAndUse(2, player));
            Assert.False(enemy.IsNoteChecked());
            // CatchPlayerCardPut copies the player's placed card types into playerSlot0Type and
            // playerSlot1Type.
            enemy.CatchPlayerCardPut(player);
            Assert.Equal(player.GetLeftCard().GetCardType(), enemy.playerSlot0Type);
            Assert.Equal(player.GetRightCard().GetCardType(), enemy.playerSlot1Type);

            // The GetType equality excludes subclasses of MMapButton. Single throws unless exactly
            // one plain button was changed by the skill.
            var changed = UnityEngine.Object.FindObjectsByType<MMapButton>(FindObjectsInactive.Exclude, FindObjectsSortMode.None)
                .Single(b => b.ChangedBySkill && b.GetType() == typeof(MMapButton));
            game.Run("hover " + changed.name, "wait 0.2");
            Assert.True(enemy.IsNoteChecked());
        }

        [Fact]
        public void TheSnakesManaMovesAndTheNotebookRecordsEachPlace()
        {
            var game = AtCardSelect(7, ("Chapter5_Round", 1));
            var enemy = Find<MEnemy>();
            game.Run("key W", "wait 1");
            // Exactly one mana particle must be active; Single throws otherwise.
            var shown = ((System.Collections.Generic.List<MEnemy.ManaTypeAndValue>)Build.Get(enemy, "manaParticleDict"))
                .Single(m => m.ps.gameObject.activeSelf).type;
            Assert.NotEqual(MEnemy.EManaType.Mask, shown);
            // Chapter5_Mana holds hand mana, while Chapter5_Mana2 records the place that was
            // shown, which is never the mask.
            Assert.Equal("Mana_Hand", MSaver.GetString("Chapter5_Mana", ""));
            Assert.Equal("Mana_" + shown, MSaver.GetString("Chapter5_Mana2", ""));
            Assert.True(game.Said("NarrativeText: You see the snake's mana."));
        }
    }
}
