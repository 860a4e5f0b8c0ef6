using System.Collections.Generic;
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
#if UNITY_EDITOR
	[ExecuteInEditMode]
#endif
	public class ScaleEditor : MonoBehaviour
	{
		public enum Pivot
		{
			LEFT,
			CENTER,
			RIGHT,
		}

		[SerializeField] private Pivot _Pivot;
		[SerializeField] private List<GameObject> _Target;
		[SerializeField] private Vector2Int _Scale = Vector2Int.one;
	}
}
