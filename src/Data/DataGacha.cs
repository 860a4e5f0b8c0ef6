namespace LansaNo.Data{
	using UnityEngine;

	/// <summary>
	/// ゲームに関係する設定系.
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/Gacha")]
	public class DataGacha : DataBase {
		/// <summary>サブスクメダル数</summary>
		public int SubscriptionMedalNum;
	}
}
