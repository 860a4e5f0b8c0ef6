namespace LansaNo.App.Gacha
{
    using LansaNo.Core.UI;
    using UniRx;

    /// <summary>
    /// Tells the player that there are not enough gold tickets to draw.
    /// </summary>
    public class TicketErrorPresenter : UIBase
    {
        private void Start()
        {
            OnOpen().Subscribe(_ => PlaySeDecide());
            OnClose().Subscribe(_ => PlaySeDecide());
        }
    }
}
