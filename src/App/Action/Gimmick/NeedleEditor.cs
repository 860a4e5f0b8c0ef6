using UnityEngine;
using DG.Tweening;

namespace LansaNo.App.Action.Gimmick
{
#if UNITY_EDITOR
	[ExecuteInEditMode]
#endif
	public class NeedleEditor : MonoBehaviour
	{
		private const int Min = 2;
		private const int Max = 500;

		public enum Type
		{
			Default,
			Hidden
		}

		[SerializeField] private Type _Type;
		[SerializeField, HideInInspector] private int SizeX = Min;
	}
}
