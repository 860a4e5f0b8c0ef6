namespace LansaNo.App.Gacha
{
    /// <summary>
    /// A capsule's rarity, from a medal (Rare1) to a game console (Rare4); Max ends the effect.
    /// </summary>
    public enum Rare
    {
        Rare1,
        Rare2,
        Rare3,
        Rare4,
        Max
    }
}
