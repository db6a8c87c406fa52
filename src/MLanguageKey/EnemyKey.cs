/*
 * String keys for enemy names, enemy mana entries and map elements, kept as constants in two
 * static classes.
 */
namespace MLanguageKey
{
    public static class Enemys
    {
        public const string Snake = "Snake";
        public const string Monkey = "Monkey";
        public const string Fox = "Fox";
        public const string Eagleowl = "Eagleowl";
        public const string Wolf = "Wolf";

        /// <summary>
        /// Snake alone has four mana keys, numbered 1 to 4, while each other enemy has one; the key
        /// texts name a Mana_ item, not the enemy.
        /// </summary>
        public const string SnakeMana_1 = "Mana_Hand";
        public const string SnakeMana_2 = "Mana_Card";
        public const string SnakeMana_3 = "Mana_Table";
        public const string SnakeMana_4 = "Mana_Mask";
        public const string MonkeyMana = "Mana_Eye";
        public const string FoxMana = "Mana_Body";
        public const string EagleowlMana = "Mana_EnemyTable";
        public const string WolfMana = "Mana_Room";
    }
    public static class Maps
    {
        public const string MapFrame="MapFrame";
        public const string MapPlayerSculpture="MapPlayerSculpture";
        public const string MapEnemySculpture="MapEnemySculpture";
    }
}
