namespace LansaNo.App.Gacha
{
    using LansaNo.App.Network;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// A purchase of gold tickets: they are added on the server, which sends back the totals.
    /// </summary>
    public class PurchaseItem : MonoBehaviour
    {
        /// <summary>How many gold tickets one purchase gives.</summary>
        [SerializeField]
        protected int _Num;

        /// <summary>Adds num gold tickets on the server, with the connecting popup meanwhile.</summary>
        protected void PostGoldTicket(int num)
        {
            ConnectionManager.Instance.BeginConnect();
            ConnectionManager.Instance
                .Connect(ApiManager.Instance.Ticket(0, num, null))
                .Take(1)
                .Subscribe(_ => { }, () => ConnectionManager.Instance.EndConnect())
                .AddTo(this);
        }
    }
}
