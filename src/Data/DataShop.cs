/*
 * Asset listing shop entries, each with an index, idle, dead, jump and running sprites, and a
 * starting coin amount.
 */
namespace LansaNo.Data{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// ゲームで使うショップ関係のデータ
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/Shop")]
	public class DataShop : DataBase {


		/// <summary>
		/// Index is a separate field, so an entry's list position need not equal it.
		/// </summary>
		public List<Data> Order;

		/// <summary>ショップデータ.</summary>
		[System.Serializable]
		public class Data {
			/// <summary>ショップ順.</summary>
			public int Index;

			/// <summary>アイドル画像.</summary>
			public Sprite IdleSprite;

			/// <summary>死亡画像.</summary>
			public Sprite DeadSprite;

			/// <summary>ジャンプ画像.</summary>
			public Sprite JumpSprite;

			/// <summary>走り画像.</summary>
			public List<Sprite> RunSprite;

			/// <summary>初期コイン数.</summary>
			public int SetCoin;
		}
	}
}
