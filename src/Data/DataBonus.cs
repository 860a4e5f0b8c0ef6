namespace LansaNo.Data{
	using UnityEngine;

	/// <summary>
	/// ゲームに関係するボーナス系.
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/Bonus")]
	public class DataBonus : DataBase {
		/// <summary>生成間隔(秒).</summary>
		public float IntervalGenerateSec;
		/// <summary>生成間隔フィーバー時(秒).</summary>
		public float IntervalGenerateFeverSec;
		/// <summary>通常コインを金貨にする数.</summary>
		public int ExchangeNormalToGoldNum;
		/// <summary>最初の通常コインセット数.</summary>
		public int FirstSetNum;
		/// <summary>フィーバータイム(秒).</summary>
		public int FerverSec;
	}
}
