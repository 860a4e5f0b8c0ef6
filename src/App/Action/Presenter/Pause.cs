using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core.UI;

/// <summary>
/// ポーズ
/// </summary>
namespace LansaNo.App.Action.Presenter
{
	/// <summary>
	/// Pause menu; its buttons are wired only in the inspector.
	/// </summary>
	public class Pause : UIBase
	{
		[SerializeField] private Button _BtnOpen;    //ポーズメニューボタン

		[SerializeField] private Button _BtnHint;    //ヒントボタン
		
		/// <summary>
		/// 初期化メソッド
		/// </summary>
		private void Start()
		{
			
		}
	}
}
