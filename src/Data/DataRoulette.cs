/*
 * Asset holding an ordered list of roulette entries, each carrying one coin amount.
 */
namespace LansaNo.Data{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// ゲームで使うルーレット関係のデータ
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/Roulette")]
	public class DataRoulette : DataBase {


		public List<Data> Order;

		/// <summary>ルーレットデータ.</summary>
		[System.Serializable]
		public class Data {
			public int Coin;
		}
	}
}
