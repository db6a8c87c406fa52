/*
 * Keeps the text keys shown on the HUD and a few helpers that turn them into display strings
 * through MSaver.GetKey. Most members are constant keys handed to that lookup as they are.
 * SetMessage, RoundMessage and DicerollScore build a key from numbers before looking it up.
 * WinnerMessage joins two looked-up texts with spacing chosen by MLocalText.currentLocation, and
 * DiceTypeMessage places a rich-text sprite tag for a die into the looked-up steal text.
 */
using UnityEngine;

namespace MLanguageKey
{
    public static class HudUIs
    {
        // Start時のやつ
        public const string Round_Sub_Start = "Round_Sub_Start";
        public const string Choice_Main_Special = "Choice_Main_Special";

        // カード選択
        public const string Wave_Main_CardSelect = "Wave_Main_CardSelect";
        // カード交換
        public const string Wave_Main_CardChange = "Wave_Main_CardChange";
        // カードオープン
        public const string Wave_Main_CardOpen = "Wave_Main_CardOpen";
        // 小ラウンド見出し
        public const string Wave_Sub_Set = "Wave_Sub_Set";
        // 大ラウンド見出し
        public const string Wave_Sub_Round = "Wave_Sub_Round";

        public const string Wave_Main_Player = "Wave_Main_Player";
        public const string Wave_Main_Enemy = "Wave_Main_Enemy";
        public const string Wave_Main_Players = "Wave_Main_Players";
        public const string Wave_Main_Enemys = "Wave_Main_Enemys";
        // 勝者
        public const string Wave_Main_Win = "Wave_Main_Win";
        // ラウンド見出し
        public const string Choice_Sub_SetWin = "Choice_Sub_SetWin";
        // ボーナス文字列
        public const string Choice_Sub_Bonus = "Choice_Sub_Bonus";
        // 自分がサイコロとる
        public const string Choice_Main_TakeDice = "Choice_Main_TakeDice";
        // 自分がサイコロ振る
        public const string Choice_Main_UseDice = "Choice_Main_UseDice";
        // 相手のカード
        public const string Choice_Main_Steal = "Choice_Main_Steal";

        /// <summary>
        /// The int and string concatenate with the number first, so set 2 looks up the key
        /// "2Wave_Sub_Set".
        /// </summary>
        public static string SetMessage(int set)=> MSaver.GetKey(set+Wave_Sub_Set);
        /// <summary>
        /// Same scheme as SetMessage: round 3 becomes the key "3Wave_Sub_Round".
        /// </summary>
        public static string RoundMessage(int round)=>MSaver.GetKey(round+Wave_Sub_Round);
        /// <summary>
        /// Builds the winner line from two looked-up texts: the side's name followed by the win
        /// word.
        /// </summary>
        public static string WinnerMessage(bool isPlayerWin) 
        {
            // Takes the plural Players/Enemys keys, not the singular Wave_Main_Player or
            // Wave_Main_Enemy.
            string v=isPlayerWin ? MSaver.GetKey(Wave_Main_Players):
                                MSaver.GetKey(Wave_Main_Enemys);
            // Japanese text joins the two parts directly; every other language gets one space
            // between them.
            if(MLocalText.currentLocation==MLocalText.ELocal.ja)
                return v+MSaver.GetKey(Wave_Main_Win);
            else
                return v+" "+MSaver.GetKey(Wave_Main_Win);
        }
        public const string DiceRoll_Sub_BothCard = "DiceRoll_Sub_BothCard";
        public const string DiceRoll_Sub_BothPoint = "DiceRoll_Sub_BothPoint";
        public const string DiceRoll_Sub_BothDice = "DiceRoll_Sub_BothDice";
        public const string DiceRoll_Sub_Draw = "DiceRoll_Sub_Draw";
        public const string DiceRoll_Sub_Result = "DiceRoll_Sub_Result";

        // サイコロ合計値
        public const string DiceRoll_Main_DiceRoll = "DiceRoll_Main_DiceRoll";
        /// <summary>
        /// The formatted score itself is the lookup key: diceMine 4 and diceEnemy 6 give GetKey("4
        /// : 6").
        /// </summary>
        public static string DicerollScore(int diceMine,int diceEnemy) => MSaver.GetKey(string.Format( "{0} : {1}", 
            diceMine, diceEnemy));

        public const string Choice_Main_StealCrow = "Choice_Main_StealCrow";
        public const string Choice_Main_StealSwallow = "Choice_Main_StealSwallow";
        public const string Choice_Main_StealMonkey = "Choice_Main_StealMonkey";
        public const string Choice_Main_StealGollia = "Choice_Main_StealGollia";
        public const string Choice_Main_StealFox = "Choice_Main_StealFox";
        public const string Choice_Main_StealCat = "Choice_Main_StealCat";
        public const string Choice_Main_StealEagle = "Choice_Main_StealEagle";
        public const string Choice_Main_StealPelican = "Choice_Main_StealPelican";
        public const string Choice_Main_StealWolf = "Choice_Main_StealWolf";
        public const string Choice_Main_StealDog = "Choice_Main_StealDog";
        public const string Choice_Main_StealSnake = "Choice_Main_StealSnake";
        public const string Choice_Main_StealLizard = "Choice_Main_StealLizard";
        public const string Choice_Main_StealNormal = "Choice_Main_StealNormal";

        /// <summary>
        /// Turns a die's type into a sprite name and substitutes a sprite tag for the [N]
        /// placeholder in the steal text.
        /// </summary>
        public static string DiceTypeMessage(MDice dice)
        {
            string v = "";
            // dice must not be null, since its Type is read with no check.
            switch(dice.Type)
            {
                // Sprite names do not follow one pattern: some types use a special_ prefix, others
                // only the animal word, as in SpecialCat giving cat.
                case MDice.EDiceType.Basic:
                    v = "normal";
                    break;
                case MDice.EDiceType.SpecialCrow:
                    v = "special_crow";
                    break;
                case MDice.EDiceType.SpecialSwallow:
                    v = "swallow";
                    break;
                case MDice.EDiceType.SpecialMonkey:
                    v = "special_monkey";
                    break;
                case MDice.EDiceType.SpecialGorilla:
                    v = "gollia";
                    break;
                case MDice.EDiceType.SpecialFox:
                    v = "special_fox";
                    break;
                case MDice.EDiceType.SpecialCat:
                    v = "cat";
                    break;
                case MDice.EDiceType.SpecialEagle:
                    v = "special_eagle";
                    break;
                case MDice.EDiceType.SpecialPelican:
                    v = "pelican";
                    break;
                case MDice.EDiceType.SpecialWolf:
                    v = "special_wolf";
                    break;
                case MDice.EDiceType.SpecialDog:
                    v= "dog";
                    break;
                case MDice.EDiceType.SpecialSnake:
                    v = "special_snake";
                    break;
                case MDice.EDiceType.SpecialLizard:
                    v = "lizard";
                    break;
                // Any type not listed yields an empty name, so the tag becomes <sprite name=>.
                default:
                    v= "";
                    break;
            }

            // String.Replace swaps every [N] occurrence, and text without [N] comes back
            // unchanged; for SpecialCat the result holds <sprite name=cat>.
            return MSaver.GetKey(Choice_Main_Steal).Replace("[N]", "<sprite name=" + v + ">");
        }
    }
}
