/*
 * Exercises the in-match notebook. Q opens it and sets the time scale to 0, the enemy page lists
 * collected notes with their memos, pages turn, the dice profile counts dice, and closing restores
 * the time scale. Other tests cover notes collected by play unlocking an achievement, and notes
 * reserved while the page is closed being saved once each in arrival order and shown sorted. They
 * also cover W revealing and recording mana, and map objects showing memos on hover and talking
 * when clicked. Scenes are reached with MatchRuleTests.AtCardSelect or a fresh Session, and
 * Restart checks what survives a reload.
 */
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;
using static Tests.MatchRuleTests;
using static Tests.TitleTests;

namespace Tests
{
    public class NotebookTests
    {
        /// <summary>Chapter 2 at its second round's card select, with two enemy notes already collected.</summary>
        static Session WithNotes() =>
            AtCardSelect(3, ("Chapter1_Round", 1), ("Chapter1_EnemyPageCount", 2), ("Chapter1_EnemyPage_0", 0), ("Chapter1_EnemyPage_1", 1));

        static bool Active(string name) => Find<Transform>(name).gameObject.activeInHierarchy;

        [Fact]
        public void TheNotebookOpensTurnsShowsTheNotesAndTheDiceAndCloses()
        {
            var game = WithNotes();
            game.Run("key Q", "wait 0.2");
            Assert.True(Active("BookUI"));
            Assert.Equal(0, MSettingApplier.timeScale);
            Assert.True(Active("EnemyPage"));
            Assert.Equal("Enemy note 1", Find<MLocalText>("Info0").text);
            Assert.Equal("Enemy note 2", Find<MLocalText>("Info1").text);

            game.Run("hover Info1", "wait 0.2");
            Assert.Equal("More about enemy note 2.", Find<MLocalText>("MemoText").text);
            // Hovering a note's Info entry shows its longer memo and makes the memo panel fully
            // opaque.
            Assert.Equal(1, Find<MMemoButton>().GetComponent<CanvasGroup>().alpha);
            var content = Find<RectTransform>("InfoBox");
            float y = content.anchoredPosition.y;
            // Only a change in the InfoBox position is checked, not its direction or amount.
            game.Run("click EnemySliderUp", "wait 0.2");
            Assert.NotEqual(y, content.anchoredPosition.y);

            game.Run("click NextPage", "wait 0.2");
            Assert.True(Active("TablePage"));
            game.Run("click StaffPageMark", "wait 0.2");
            Assert.True(Active("StaffPage"));
            Assert.False(Active("TablePage"));
            game.Run("click PreviousPage", "wait 0.2");
            Assert.True(Active("TablePage"));

            game.Run("hover DiceProfileDice0", "wait 0.2");
            Assert.True(Active("DiceProfileInfo"));
            // The Normal count starts at x 3 here. Removing one Basic die below must drop it to x
            // 2.
            Assert.Equal("x 3", Find<MLocalText>("DiceProfileNormalCount").text);

            game.Run("key Q", "wait 0.2");
            Assert.False(Active("BookUI"));
            Assert.Equal(1, MSettingApplier.timeScale);
            var profile = Find<MDiceProfle>("DiceProfile");
            // RemoveDice is queued on the in-game coroutine manager rather than started directly.
            // First throws if the pocket holds no Basic die.
            MIngameCoroutineManager.instance.SetCoroutineQueue(profile, profile.RemoveDice(Find<MPlayer>().GetPocket().GetAllDices().First(d => d.Type == MDice.EDiceType.Basic)));
            game.Run("wait 1");
            Assert.Equal("x 2", Find<MLocalText>("DiceProfileNormalCount").text);
            Assert.Equal(-1.3f, Find<UnityEngine.UI.Image>("DiceProfileNormalImage").material.GetFloat("_TValue"));
            // Escape closes the reopened book without leaving card select, as the phase check
            // confirms.
            game.Run("key Q", "wait 0.2", "key Escape", "wait 0.2");
            Assert.False(Active("BookUI"));
            Assert.Equal(EPhase.StartCardSelect, MMainGameLogic.currentPhase);
        }

        [Fact]
        public void TheMonkeysSixNotesCompletedByPlayGiveItsExpertAchievement()
        {
            // The saved values 1 and 2 stand for notes 2 and 3. The scripted looks, mask click and
            // body click must bring the saved count to 5.
            var game = AtCardSelect(3, ("Chapter1_Round", 1), ("Chapter1_EnemyPageCount", 2), ("Chapter1_EnemyPage_0", 1), ("Chapter1_EnemyPage_1", 2));
            game.Run("key W", "wait 1", "key Return", "wait 1", "key W", "wait 1.5", "click Mask", "wait 1", "key Return", "wait 1", "click EnemyBody", "wait 1", "key Return", "wait 1");
            Assert.Equal(5, MSaver.GetInt("Chapter1_EnemyPageCount"));
            // GetAchievement returns false on failure, so the && counts both a failed call and an
            // unset flag as not achieved. Five notes must not unlock the achievement.
            Assert.False(SteamUserStats.GetAchievement("DiceEater_MonkeyExpert", out bool achieved) && achieved);
            // The bot plays with win left null until a sixth note is saved.
            Bot.Play(game, null, stop: () => MSaver.GetInt("Chapter1_EnemyPageCount") == 6);
            game.Run("wait 1");
            Assert.True(SteamUserStats.GetAchievement("DiceEater_MonkeyExpert", out achieved) && achieved);
        }

        [Fact]
        public void NotesReservedWhileTheEnemyPageIsClosedAreSavedInOrderOnceEach()
        {
            var game = new Session(3);
            game.Run("wait 1");
            var book = Find<MBook>();
            // With the page still unopened, InsertEnemyInfo only reserves the note: the reserved
            // flag is saved and the count stays 0.
            book.InsertEnemyInfo(3);
            game.Run("wait 0.1");
            Assert.True(MSaver.GetBool("Chapter1_ReservedPage_3"));
            Assert.Equal(0, MSaver.GetInt("Chapter1_EnemyPageCount"));

            // Opening the enemy data consumes the reservation and clears its flag.
            book.OpenEnemyData();
            Assert.False(MSaver.GetBool("Chapter1_ReservedPage_3"));
            // Note 5 is inserted twice to test duplicates. With the reserved note 3, the saved
            // list is 3, 5, 2 in arrival order, stored as 2, 4, 1 (note minus one), with a count
            // of 3. The Info slots show notes 2, 3 and 5 sorted, and Info3 stays empty.
            book.InsertEnemyInfo(5);
            book.InsertEnemyInfo(2);
            book.InsertEnemyInfo(5);
            game.Run("wait 0.1");
            Assert.Equal(3, MSaver.GetInt("Chapter1_EnemyPageCount"));
            Assert.Equal(new[] { 2, 4, 1 }, new[] { 0, 1, 2 }.Select(i => MSaver.GetInt($"Chapter1_EnemyPage_{i}")));
            Assert.Equal(new[] { "Enemy note 2", "Enemy note 3", "Enemy note 5", "" }, new[] { 0, 1, 2, 3 }.Select(i => Find<MLocalText>($"Info{i}").text));

            game.Run("wait 0.5");
            // Restart reloads scene 3 from the save. The same sorted notes and the data page for
            // note 3 must come back.
            game = game.Restart(3);
            game.Run("wait 1");
            Assert.Equal(new[] { "Enemy note 2", "Enemy note 3", "Enemy note 5" }, new[] { 0, 1, 2 }.Select(i => Find<MLocalText>($"Info{i}").text));
            Assert.True(Find<MBook>().HasInfoDataPage(3));
        }

        [Fact]
        public void TheEyeShowsTheManaOnceTalksAndFillsTheNotebook()
        {
            var game = AtCardSelect(3, ("Chapter1_Round", 1));
            game.Run("key W", "wait 1");
            // The first look with W plays the mana music, narrates once and turns the sight on.
            Assert.True(game.Said("[BGM2] Mana"));
            Assert.True(game.Said("NarrativeText: Mana gathers in the monkey's eyes."));
            Assert.True(Find<MManaSign>().GetSight());
            // After Return and a second W, the sight ends and the eye is saved as the chapter's
            // mana, along with its notebook text.
            game.Run("key Return", "wait 1", "key W", "wait 1.5");
            Assert.False(Find<MManaSign>().GetSight());
            Assert.Equal("Mana_Eye", MSaver.GetString("Chapter1_Mana", ""));
            Assert.Equal("Mana in the eyes", Find<MLocalText>("ManaText").text);
            // Clearing the recorded lines lets the later Said check prove that the narration is
            // not repeated.
            game.Lines.Clear();
            // Ten seconds later W shows the sight again. After 11 more seconds it has ended, and
            // an immediate W does not bring it back.
            game.Run("wait 10", "key W", "wait 1");
            Assert.True(Find<MManaSign>().GetSight());
            game.Run("wait 11");
            Assert.False(Find<MManaSign>().GetSight());
            game.Run("key W", "wait 1");
            Assert.False(Find<MManaSign>().GetSight());
            Assert.False(game.Said("NarrativeText:"));

            game.Run("wait 2");
            game = game.Restart(3);
            // After the reload, the mana text comes back from the save, the mask still talks, and
            // no exception line is recorded.
            game.Run("wait 8", "click Mask", "wait 1");
            Assert.Equal("Mana in the eyes", Find<MLocalText>("ManaText").text);
            Assert.True(game.Said("EnemyText: Hands off my mask."));
            Assert.DoesNotContain(game.Lines, l => l.StartsWith("[exception]"));
        }

        [Fact]
        public void AMapObjectShowsItsMemoWhileHoveredAndItsTouchTalks()
        {
            var game = AtCardSelect(3, ("Chapter1_Round", 1));
            var memo = Find<MMemoButton>().GetComponent<CanvasGroup>();
            game.Run("hover Frame0", "wait 0.2");
            Assert.Equal(1, memo.alpha);
            Assert.Equal("A frame.", Find<MLocalText>("MemoText").text);
            game.Run("hover EnemyBody", "wait 0.2");
            // Hovering EnemyBody hides the memo panel (alpha 0) instead of showing a memo.
            Assert.Equal(0, memo.alpha);
            game.Run("hover Sculpture1", "wait 0.2");
            Assert.Equal("The enemy's sculpture.", Find<MLocalText>("MemoText").text);

            // Clicking Frame1 narrates the same text that Frame0's memo shows. Return ends that
            // talk before the mask click.
            game.Run("click Frame1", "wait 1");
            Assert.True(game.Said("NarrativeText: A frame."));
            game.Run("key Return", "wait 1", "click Mask", "wait 1");
            Assert.True(game.Said("EnemyText: Hands off my mask."));
        }
    }
}
