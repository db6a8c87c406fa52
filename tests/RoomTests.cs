/*
 * Covers the chapter room. Arrows browse chapters and wrap around, Reset clears a chapter's round
 * progress, Enter loads the chapter's scene and records it, and Back returns to the title. Room
 * seeds the save before restarting into a scene, so each case starts from chosen save values.
 */
using Stubs;
using Xunit;
using static Tests.TitleTests;

namespace Tests
{
    public class RoomTests
    {
        static string Chapter => Find<MLocalText>("ChapterText").text;
        static bool Shown(string arrow) => Find<MVirtualButton>(arrow).gameObject.activeSelf;

        static Session Room(int scene, params (string key, object value)[] saved)
        {
            var game = new Session();
            // Values are stored as strings through ToString, so true becomes "True". Write
            // persists them, and Restart then loads the scene from that save.
            foreach (var (key, value) in saved)
                MSaver.SaveString(key, value.ToString());
            MSaver.instance.Write();
            game = game.Restart(scene);
            game.Run("wait 1.5");
            return game;
        }

        [Fact]
        public void RoomsBrowseEnterResetAndLeave()
        {
            var game = new Session();
            game.Run("wait 14", "click Card2", "wait 2.5");
            Assert.Equal(1, Engine.ActiveScene);
            Assert.Equal("Chapter 1", Chapter);
            game.Run("click Right", "wait 1.2");
            Assert.Equal("Chapter 2", Chapter);
            // TempStage is zero-based: Chapter 2 is stored as 1.
            Assert.Equal(1, MSaver.GetInt("TempStage"));

            MSaver.SaveInt("RecentStage", 1);
            MSaver.SaveInt("Chapter1_Round", 2);
            // Reset removes Chapter1_Round and sets RecentStage to -1.
            game.Run("click Reset");
            Assert.False(MSaver.values.ContainsKey("Chapter1_Round"));
            Assert.Equal(-1, MSaver.GetInt("RecentStage"));

            MSaver.SaveInt("Chapter1_Round", 2);
            MSaver.SaveInt("Chapter1_LoseCount", 3);
            // Enter from TempStage 1 loads scene 3 (stage + 2), records RecentStage 1 and clears
            // the round, while LoseCount survives.
            game.Run("click Enter", "wait 1.5");
            Assert.Equal(3, Engine.ActiveScene);
            Assert.Equal(1, MSaver.GetInt("RecentStage"));
            Assert.False(MSaver.values.ContainsKey("Chapter1_Round"));
            Assert.Equal(3, MSaver.GetInt("Chapter1_LoseCount"));

            // RecentStage 3 opens the room on Chapter 4.
            game = Room(1, ("RecentStage", 3));
            Assert.Equal("Chapter 4", Chapter);
            game.Run("click Back", "wait 1.5");
            Assert.Equal(0, Engine.ActiveScene);

            // Scene 8 shows the EX chapters: TempStagePart2 2 is EX Chapter 3, and Enter loads
            // scene 11 and saves RecentStagePart2.
            game = Room(8, ("TempStagePart2", 2), ("ClearedStageNum8", true));
            Assert.Equal("EX Chapter 3", Chapter);
            game.Run("click Enter", "wait 1.5");
            Assert.Equal(11, Engine.ActiveScene);
            Assert.Equal(2, MSaver.GetInt("RecentStagePart2"));
        }

        [Fact]
        public void ArrowsFollowTheClearedChaptersAndWrapAround()
        {
            // With nothing cleared, Chapter 1 shows only the Right arrow, and at Chapter 5 Right
            // is hidden.
            Room(1);
            Assert.False(Shown("Left"));
            Assert.True(Shown("Right"));
            Room(1, ("TempStage", 4));
            Assert.Equal("Chapter 5", Chapter);
            Assert.False(Shown("Right"));

            // With ClearedStageNum4 set, Left appears and wraps from Chapter 1 to Chapter 6, and
            // Right wraps back to Chapter 1.
            var game = Room(1, ("ClearedStageNum4", true));
            Assert.True(Shown("Left"));
            game.Run("click Left", "wait 1.2");
            Assert.Equal("Chapter 6", Chapter);
            game.Run("click Right", "wait 1.2");
            Assert.Equal("Chapter 1", Chapter);

            Room(8);
            Assert.False(Shown("Right"));
            Assert.False(Shown("Left"));
            // In the EX room neither arrow shows by default. With stages 6 and 10 cleared, Right
            // shows, Left wraps to EX Chapter 6, and Right stays shown there.
            game = Room(8, ("ClearedStageNum6", true), ("ClearedStageNum10", true));
            Assert.True(Shown("Right"));
            game.Run("click Left", "wait 1.2");
            Assert.Equal("EX Chapter 6", Chapter);
            Assert.True(Shown("Right"));
        }
    }
}
