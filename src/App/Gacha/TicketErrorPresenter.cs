namespace LansaNo.App.Gacha
{
    using LansaNo.Core.UI;

    /// <summary>
    /// Tells the player that there are not enough gold tickets to draw.
    /// </summary>
    public class TicketErrorPresenter : UIBase
    {
    }
}
