namespace LansaNo.App.Action
{
    /// <summary>
    /// The way a warp pipe is entered or left.
    /// </summary>
    public enum PipeDir
    {
        Upward,
        Downward,
        Rightward,
        Leftward
    }
}
