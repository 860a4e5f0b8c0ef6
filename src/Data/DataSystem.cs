using LansaNo.Core;

namespace LansaNo.Data{
	using UnityEngine;

	/// <summary>
	/// システムに一つは欲しいもの.
	/// </summary>
	[CreateAssetMenu(menuName = "世界一/System")]
	public class DataSystem : DataBase {
		/// <summary>タップするまでの広告表示猶予(秒).</summary>
		public float AdPopupDelay;

		/// <summary>広告ポップアップ表示開始成功回数(＝n回に１回表示する).</summary>
		public int AdPopupInterval = 3;

		/// <summary>広告インタースティシャル表示開始成功回数(＝n回に１回表示する).</summary>
		public int AdInterstitialInterval = 7;

		/// <summary>インタースティシャル本生成のボーナス.</summary>
		public int AdInterstitialBonusCount = 30;
	}
}
