/*
 * Drives whole sessions with scripted pad, click and wait commands, then checks where focus, the
 * active scene, the saved settings and the match cursor end up. Each scenario starts its own
 * Session and reads state through Find and Build.Get. Focused reads an observer's PointedButton
 * member and yields the button's name. The second test depends on each stick move starting from
 * the focus that the previous move left.
 */
using Host;
using Stubs;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class GamepadTests
    {
        /// <summary>
        /// The null-conditional yields null instead of throwing when no button is pointed, so a
        /// lost focus shows up as an assertion mismatch rather than an exception.
        /// </summary>
        static string Focused<T>(string name = null) where T : MRaycastObserver => ((MVirtualButton)Build.Get(Find<T>(name), "PointedButton"))?.name;

        [Fact]
        public void AGamepadDrivesTheTitleTheSettingsAndTheMatch()
        {
            var game = new Session();
            game.Run("wait 14", "pad right");
            Assert.Equal("Card2", Focused<MRaycastObserver>("RaycastObserver"));
            Assert.True(((GameObject)Build.Get(Find<MRaycastObserver>("RaycastObserver"), "padHud")).activeSelf);
            game.Run("pad east", "wait 1.5");
            Assert.Equal(1, Engine.ActiveScene);

            game = new Session();
            game.Run("wait 14", "pad right", "pad up", "pad east", "wait 1.5", "pad right", "pad left", "pad down", "pad left", "pad up", "pad east");
            Assert.Equal(0, Engine.ActiveScene);
            Assert.Equal(2, MSaver.GetInt("Language"));
            game.Run("pad left", "pad left", "pad east");
            // The -1 default makes a missing Language key fail the check instead of passing as 0.
            Assert.Equal(0, MSaver.GetInt("Language", -1));
            game.Run("pad south", "wait 1.5");
            Assert.True(Find<Title>().isActiveAndEnabled);

            // Session(1) starts in scene 1. One pad right moves the chapter card from Chapter 1 to
            // Chapter 2, and east then enters scene 3.
            game = new Session(1);
            game.Run("wait 1.5", "pad right", "wait 1.2");
            Assert.Equal("Chapter 2", Find<MLocalText>("ChapterText").text);
            game.Run("pad east", "wait 1.5");
            Assert.Equal(3, Engine.ActiveScene);

            game = new Session();
            game.Run("wait 14", "click Option", "wait 0.2", "pad down", "wait 0.4");
            Assert.Equal("SoundCategory", Focused<MSettingRaycastObserver>());
            game.Run("pad east", "wait 0.2", "pad left", "wait 0.4");
            var mixer = (AudioMixer)Build.Get(Find<MSoundSettingManager>(), "audioMixer");
            // GetFloat returns false when the parameter is not exposed, so the && fails both a
            // missing parameter and an unchanged level. A negative value means pad left turned
            // Master down.
            Assert.True(mixer.GetFloat("Master", out float master) && master < 0);
            game.Run("pad west", "wait 0.2");
            Assert.False(MSettingApplier.opened);

            game = StageTests.Stage(3, ("Chapter1_Round", 1));
            // This is the same setup as MatchRuleTests.AtCardSelect: stage 3 with round 1 saved,
            // played by the bot until card select shows its thinking UI.
            Bot.Play(game, win: true, stop: () => MMainGameLogic.currentPhase == EPhase.StartCardSelect && MatchRuleTests.Logic.thinkingUI.activeSelf);
            game.Run("wait 2", "pad right 0.2");
            var cursor = Find<MInGameRaycastObserver>().cursor;
            Assert.True(cursor.gameObject.activeSelf);
            Assert.True(cursor.localPosition.x > 0);
            var player = Find<MPlayer>();
            game.Run("click " + player.GetHand().ActiveHandSlots()[0].GetCard().name);
            Assert.NotNull(player.GetPressedCard());
            // Pad south cancels the card that the click picked up.
            game.Run("pad south");
            Assert.Null(player.GetPressedCard());
            var camera = Camera.main.transform.position;
            var book = Find<Transform>("Book").position;
            // Moves the cursor onto the camera-to-Book line while keeping its depth, with t =
            // (cursor.z - camera.z) / (book.z - camera.z). For example, with camera z -10, book z
            // 0 and cursor z -5, t is 0.5 and the cursor lands halfway along the camera's sight
            // line to the book.
            cursor.position = Vector3.Lerp(camera, book, (cursor.position.z - camera.z) / (book.z - camera.z));
            game.Run("pad east", "wait 0.2");
            Assert.True(Find<Transform>("BookUI").gameObject.activeSelf);
        }

        [Fact]
        public void TheStickMovesTheFocusToTheNearestButtonInItsSectorAndATieGoesToTheLaterOne()
        {
            var game = new Session();
            game.Run("wait 14", "pad right");
            // The moves are cumulative, so each pair expects the focus reached from the previous
            // one and the order matters. The final pair moves right from Card2 and expects
            // ButtonDown.
            foreach (var (direction, expected) in new[] { ("up", "ButtonUp"), ("down", "Card2"), ("down", "ButtonDown"), ("up", "Card2"), ("right", "ButtonDown") })
            {
                game.Run("pad " + direction, "wait 0.4");
                Assert.Equal(expected, Focused<MRaycastObserver>("RaycastObserver"));
            }
        }
    }
}
