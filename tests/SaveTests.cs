/*
 * Checks that values saved through MSaver outlive a Session restart on the same save folder, that
 * an achievement call reaches SteamUserStats, and that the chapter reset methods remove only their
 * own chapter's keys. Engine.Frame calls let queued work run between steps. Keys reduces the store
 * to its chapter keys in ordinal order, so the reset tests compare fixed arrays.
 */
using System.Collections.Generic;
using Steamworks;
using Stubs;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        [Fact]
        public void ProgressSurvivesARestartAndAchievementsReachSteam()
        {
            var game = new Session();
            MSaver.SaveInt("RecentStage", 3);
            MSaver.SaveBool("HaveGlove", true);
            MSaver.instance.Achievement("X");
            Engine.Frame();
            Assert.True(SteamUserStats.GetAchievement("X", out bool achieved) && achieved);
            Engine.Frame();
            // Once the achievement has been reported, its ACH_X entry reads false, and that entry
            // still survives the restart as the string "False".
            Assert.False(MSaver.GetBool("ACH_X"));
            Engine.Frame();

            game.Restart();
            Assert.Equal(3, MSaver.GetInt("RecentStage"));
            Assert.True(MSaver.GetBool("HaveGlove"));
            Assert.Equal("False", MSaver.values["ACH_X"]);
        }

        [Fact]
        public void ResetChapterClearsOnlyThatChapterAndWithoutPageKeepsTheNotebook()
        {
            var game = new Session();
            foreach (var key in new[] { "Chapter2_Round", "Chapter2_EnemyPage_0", "Chapter2_EnemyPageCount", "Chapter2_Mana", "Chapter2_LoseCount", "Chapter3_Round" })
                MSaver.SaveInt(key, 1);
            // Of these six keys, ResetChapterWithoutPage(2) removes only Chapter2_Round: the page
            // keys, Mana, LoseCount and every Chapter3 key stay.
            MSaver.ResetChapterWithoutPage(2);
            // In ordinal order, Chapter2_EnemyPageCount comes before Chapter2_EnemyPage_0, because
            // 'C' (0x43) is less than '_' (0x5F).
            Assert.Equal(new[] { "Chapter2_EnemyPageCount", "Chapter2_EnemyPage_0", "Chapter2_LoseCount", "Chapter2_Mana", "Chapter3_Round" }, Keys());

            MSaver.ResetChapter(2);
            Assert.Equal(new[] { "Chapter3_Round" }, Keys());
            // Restart resets the statics and reloads from the folder, so this shows the reset was
            // written to disk and not only changed in memory.
            game.Restart();
            Assert.Equal(new[] { "Chapter3_Round" }, Keys());
        }

        /// <summary>
        /// Keeps only keys starting with "Chapter" and sorts them ordinally, so the result depends
        /// on neither dictionary order nor culture.
        /// </summary>
        static string[] Keys()
        {
            var keys = new List<string>(MSaver.values.Keys);
            keys.RemoveAll(k => !k.StartsWith("Chapter"));
            keys.Sort(System.StringComparer.Ordinal);
            return keys.ToArray();
        }
    }
}
