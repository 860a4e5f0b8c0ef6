/*
 * Abstract ScriptableObject base giving every data asset a Name memo string.
 */
namespace LansaNo.Data
{
	using UnityEngine;

	public abstract class DataBase : ScriptableObject {

		public string Name;/// 設定メモ.
	}
}
