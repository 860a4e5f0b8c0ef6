namespace LansaNo.App.Manager
{
    /// <summary>
    /// The steps of a play, sent by GameController.
    /// </summary>
    public enum GameStatus
    {
        Init,
        Play,
        GameOver
    }
}
