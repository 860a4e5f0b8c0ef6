namespace LansaNo.App.Scene
{
    /// <summary>
    /// An effect of the EffectManager: its value is the index of the effect's prefab in the
    /// manager's list, in the order the scene gives them. The code names none.
    /// </summary>
    public enum EffectType
    {
    }
}
