/*
 * The static using brings Stage's nested Level type into scope. The asset lists stage entries,
 * each tying a stage number to a level, a number within it, a new-stage flag and an order value.
 */
using static LansaNo.App.Scene.Stage;

namespace LansaNo.Data{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// ゲームで使うステージ関係のデータ
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/Stage")]
	public class DataStage : DataBase {

		public List<OrderData> Order;

		/// <summary>ステージデータ.</summary>
		[System.Serializable]
		public class OrderData {

			/// <summary>ステージ番号.</summary>
			public int StageNo;

			/// <summary>レベル.</summary>
			public Level Level;

			/// <summary>レベル内番号.</summary>
			public int LevelNo;

			/// <summary>新ステージか.</summary>
			public bool NewStage;

			/// <summary>順番.</summary>
			public int Order;
		}
	}
}
