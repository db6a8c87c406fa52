// A player for the match tests: it reads the table as a player sees it and answers with clicks
// and keys through the host's commands, until the scene changes or the time runs out.
using System;
using System.Linq;
using Stubs;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Tests
{
    public static class Bot
    {
        static T[] Active<T>() where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);

        static bool Shown(string name) => Active<Collider>().Any(c => c.name == name && c.enabled);

        /// <summary>Plays until the scene changes or stop holds. To win it shows its cards to the
        /// monkey (which reads hidden ones) and hides them from the others, and swaps when that
        /// beats the enemy's cards; to lose it lets every enemy read them; otherwise it plays
        /// plainly.</summary>
        public static void Play(Session game, bool? win, float seconds = 2000, Func<bool> stop = null)
        {
            int scene = Engine.ActiveScene;
            float end = Time.unscaledTime + seconds;
            EPhase swappedIn = (EPhase)(-1);
            while (Engine.ActiveScene == scene && Time.unscaledTime < end && !(stop?.Invoke() ?? false))
            {
                var talker = Active<MTalker>().FirstOrDefault();
                var player = Active<MPlayer>().FirstOrDefault();
                var enemy = Active<MEnemy>().FirstOrDefault();
                var phase = MMainGameLogic.currentPhase;
                var tutorial = Active<MVirtualButton>().Where(b => b.enabled && (b.name.StartsWith("Tutorial") || b.name.StartsWith("EnemyStaff")))
                    .OrderBy(b => b.name.EndsWith("Close") ? 0 : 1).FirstOrDefault();
                var dice = Active<MDiceButtonAddOn>()
                    .Where(b => b.transform.parent.name == "DiceSelection" && b.GetComponent<MVirtualButton>().enabled)
                    .OrderByDescending(b => Mean(b.Type)).ToList();
                if (tutorial != null)
                    game.Run("click " + tutorial.name);
                else if (talker != null && talker.Istalking != 0)
                    game.Run("key Return");
                else if (dice.Count > 0 && dice.All(d => Mathf.Abs(d.transform.localPosition.y) < 1.5f))
                {
                    var crow = dice.FirstOrDefault(d => d.Type == MDice.EDiceType.SpecialCrow);
                    bool rolling = dice[0].owner == player && phase != EPhase.RoundStanby;
                    game.Run("click " + (win == true && rolling && enemy.StageNum == 3 && crow != null ? crow : dice[0]).name);
                }
                else if (player != null && phase == EPhase.StartCardSelect)
                    PlaceCards(game, player, win);
                else if (player != null && phase == EPhase.CardChange && Shown("Bell"))
                {
                    if (win == true && swappedIn != phase && Beats(enemy.GetSlot(0), player.GetSlot(1)) + Beats(enemy.GetSlot(1), player.GetSlot(0)) < 0)
                        game.Run("click LeftSlot", "wait 0.2", "click SecondOption");
                    swappedIn = phase;
                    game.Run("click Bell");
                }
                else
                {
                    if (phase != EPhase.CardChange)
                        swappedIn = (EPhase)(-1);
                    Engine.RunSeconds(0.2f);
                    continue;
                }
                Engine.RunSeconds(0.3f);
            }
        }

        /// <summary>The mean face of a die, as MDice.Roll gives them.</summary>
        static float Mean(MDice.EDiceType type) => type switch
        {
            MDice.EDiceType.SpecialCrow => 1,
            MDice.EDiceType.SpecialMonkey => 3,
            MDice.EDiceType.SpecialFox => 3.3f,
            MDice.EDiceType.SpecialEagle => 3.8f,
            MDice.EDiceType.SpecialCat or MDice.EDiceType.SpecialLizard => 4.5f,
            MDice.EDiceType.Basic or MDice.EDiceType.SpecialWolf => 3.5f,
            _ => 4,
        };

        /// <summary>+1 when the player's card beats the enemy's across from it, -1 when it loses.</summary>
        static int Beats(MFieldSlot enemySlot, MFieldSlot playerSlot)
        {
            var e = enemySlot.GetCardData()?.GetCardType();
            var p = playerSlot.GetCardData()?.GetCardType();
            if (e == null || p == null || e == p)
                return 0;
            return (int)p == ((int)e + 1) % 3 ? 1 : -1;
        }

        static void PlaceCards(Session game, MPlayer player, bool? win)
        {
            var hand = Active<MHandCard>().Where(c => c.name.StartsWith("Card") && c.childrenCollider.enabled).ToList();
            if (hand.Any(c => c.transform.position.y < -4))
                return;
            for (int i = 0; i < 2; i++)
            {
                var slot = player.GetSlot(i);
                if (slot.GetCardData() != null)
                    continue;
                var other = player.GetSlot(1 - i).GetCardData()?.GetCardType();
                var card = hand.FirstOrDefault(c => c.GetCardType() != other) ?? hand.FirstOrDefault();
                if (card == null)
                    return;
                game.Run("click " + card.name, "wait 0.2", "click " + (i == 0 ? "LeftSlot" : "RightSlot"), "wait 0.2");
                int stage = Active<MEnemy>()[0].StageNum;
                if (win == true ? stage == 1 || (stage == 2 && i == 0) : win == false && stage != 1)
                    game.Run("click " + (i == 0 ? "LeftSlot" : "RightSlot"), "wait 0.2", "click FirstOption", "wait 0.2");
                return;
            }
            game.Run("click Bell");
        }
    }
}
