namespace LansaNo.App.Timeline
{
    /// <summary>
    /// Where an EventText clip holds the timeline until its text is done and the player taps.
    /// </summary>
    public enum StopType
    {
        Start,
        End
    }
}
