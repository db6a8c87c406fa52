/*
 * Drives the title scene: splash timing, the cards the save allows, the continue label, the scenes
 * the cards load, the language panel, the community link and quit. Each test edits the save with
 * MSaver, writes it, and restarts so the title is built from those values. Find and Enabled are
 * shared helpers that StageTests and SettingsTests use too.
 */
using System.Collections.Generic;
using System.Linq;
using Stubs;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TitleTests
    {
        /// <summary>
        /// Finds inactive objects as well, so hidden buttons can be inspected. First throws when
        /// nothing matches, which fails the test.
        /// </summary>
        internal static T Find<T>(string name = null) where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(c => name == null || c.name == name);

        /// <summary>
        /// Reads the component's enabled flag, not whether its object is active, so a hidden card
        /// is checked with activeSelf instead.
        /// </summary>
        static bool Enabled(string card) => Find<MVirtualButton>(card).enabled;

        [Fact]
        public void SplashThenTitleWithTheCardsTheSaveAllows()
        {
            var game = new Session();
            // The title is not yet showing at 12 s but is by 14 s.
            game.Run("wait 12");
            Assert.False(Find<Title>().isActiveAndEnabled);
            game.Run("wait 2");
            Assert.True(Find<Title>().isActiveAndEnabled);
            Assert.True(game.Said("[BGM] 423"));
            // With an empty save, only the new-game card is usable: Card1 is disabled, the
            // continue card is hidden and its label is empty.
            Assert.True(Enabled("Card2"));
            Assert.False(Enabled("Card1"));
            Assert.False(Find<MVirtualButton>("Card3").gameObject.activeSelf);
            Assert.Equal("", Find<MLocalText>("ContinueStage").text);

            MSaver.SaveInt("RecentStage", 2);
            MSaver.instance.Write();
            game = game.Restart();
            // Clicking the splash skips ahead, so the title shows after 8 s in all instead of 14.
            game.Run("wait 3", "click Splash", "wait 5");
            Assert.True(Find<Title>().isActiveAndEnabled);
            Assert.True(Enabled("Card3"));
            // A saved RecentStage of 2 is shown as Ch.3, and a RecentPart of 2 with stage 0 is
            // shown as Ex Ch.1.
            Assert.Equal("Ch.3", Find<MLocalText>("ContinueStage").text);

            MSaver.SaveInt("RecentPart", 2);
            MSaver.SaveInt("RecentStagePart2", 0);
            MSaver.instance.Write();
            game.Restart().Run("wait 14");
            Assert.Equal("Ex Ch.1", Find<MLocalText>("ContinueStage").text);
        }

        [Fact]
        public void NewGameCardLoadsTheChapterRoom()
        {
            var game = new Session();
            game.Run("wait 14", "click Card2", "wait 1.5");
            Assert.Equal(1, Engine.ActiveScene);
        }

        [Fact]
        public void ExCardIsRefusedUntilPartOneIsCleared()
        {
            var game = new Session();
            game.Run("wait 14", "click Card1Lock", "wait 2");
            // While locked, the Ex card plays its scaler animation and the scene stays at 0.
            Assert.True(Find<Animator>("Card1Lock").GetCurrentAnimatorStateInfo(0).IsName("scaler"));
            Assert.Equal(0, Engine.ActiveScene);

            // Either ClearedStageNum5 or HaveGlove alone is enough to unlock Card1, which loads
            // scene 8.
            MSaver.SaveBool("ClearedStageNum5", true);
            MSaver.instance.Write();
            game.Restart().Run("wait 14", "click Card1", "wait 2.5");
            Assert.Equal(8, Engine.ActiveScene);
        }

        [Fact]
        public void TheGloveAloneOpensTheExPart()
        {
            var game = new Session();
            MSaver.SaveBool("HaveGlove", true);
            MSaver.instance.Write();
            game.Restart().Run("wait 14", "click Card1", "wait 2.5");
            Assert.Equal(8, Engine.ActiveScene);
        }

        [Fact]
        public void LanguagePanelSavesTheLanguageAndRedrawsEveryText()
        {
            var game = new Session();
            game.Run("wait 14");
            // The key gets one entry per language. Japanese is saved as 2 and the label then shows
            // the third entry, so the saved number indexes this list.
            MSaver.localeTexts["Title_NewGame"] = new List<string> { "Sae", "New", "Shin", "Xin", "Hsin" };
            game.Run("click ButtonUp", "wait 1.5");
            Assert.True(Find<TitleLanguage>().gameObject.activeInHierarchy);

            game.Run("click Japanese");
            Assert.Equal(2, MSaver.GetInt("Language"));
            Assert.Equal("Shin", Find<MLocalText>("Card2Label").text);

            // EmptyButton closes the panel first, so the English click changes nothing and the
            // language stays 2.
            game.Run("click EmptyButton", "click English", "wait 1.5");
            Assert.Equal(2, MSaver.GetInt("Language"));
            Assert.False(Find<TitleLanguage>().gameObject.activeInHierarchy);
            Assert.True(Find<Title>().isActiveAndEnabled);
        }

        [Fact]
        public void QuitAndTheCommunityLinkOfTheLanguage()
        {
            var game = new Session();
            game.Run("wait 14", "click Community");
            Assert.Equal("https://discord.gg/ExampleInviteEn", Engine.LastUrl);
            // The community link follows the saved language: once Korean is chosen, a different
            // link opens.
            game.Run("click ButtonUp", "wait 1.5", "click Korean", "click EmptyButton", "wait 1.5", "click Community");
            Assert.Equal("https://discord.gg/ExampleInviteKo", Engine.LastUrl);

            // ButtonDown asks the engine to quit.
            game.Run("click ButtonDown");
            Assert.True(Engine.QuitRequested);
        }
    }
}
