/*
 * Shared string constants for sorting categories. Using these instead of literals keeps Bg,
 * Default, Character, Front, Effect and UI spelled the same everywhere.
 */
namespace LansaNo.App
{
    public class Sorting
    {
        #region 定数
        #region フィールド
        public const string Bg = "Bg";
        public const string Default = "Default";
        public const string Character = "Character";
        public const string Front = "Front";
        public const string Effect = "Effect";
        public const string UI = "UI";
        #endregion
        #endregion
    }
}
