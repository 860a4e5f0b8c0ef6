/*
 * A generic connection popup that closes itself when the caller sets IsReqClose on the Data object
 * passed as its popup parameter.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LansaNo.Utility;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Data;
using UnityEngine.EventSystems;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// 汎用接続画面
    /// </summary>
    public class Connection : UIBase
	{
		/// <summary>
		/// データ
		/// </summary>
		public class Data
		{
			/// <summary>
			/// 要求閉じ
			/// </summary>
			public bool IsReqClose { get; set; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			// Each open reads the parameter again; without a Data parameter the popup stays until
			// it is closed elsewhere. ObserveEveryValueChanged checks the flag every frame, and
			// Take(1) closes the popup on the first true.
			OnOpen().Subscribe(_ =>
			{
				// パラメータを取得
				var param = _PopupParam.GetParam<Data>();

				// パラメータがある場合
				if (param != null)
				{
					// 閉じる要求がある場合
					param.ObserveEveryValueChanged(x => x.IsReqClose).Where(x => x).Take(1).Subscribe(__ =>
					{
						// このポップアップを閉じる
						Close();
					}).
					AddTo(this);
				}
			});
		}
	}
}
