namespace LansaNo.App.Scene
{
    /// <summary>
    /// The bonus ticket scene: it connects to the server as every network scene does.
    /// </summary>
    public class Bonus : NetworkBase
    {
    }
}
