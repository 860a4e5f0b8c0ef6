using UnityEngine;

namespace LansaNo.Develop {
	/// <summary>
	/// 編集用クラスであることを示すスクリプト
	/// </summary>
	[ExecuteInEditMode]
	public class EditEditor:MonoBehaviour {
	}

}
