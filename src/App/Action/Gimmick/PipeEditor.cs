using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
#if UNITY_EDITOR
	[ExecuteInEditMode]
#endif
	public class PipeEditor : MonoBehaviour
	{
		public enum Type
		{
			Vanilla,
			Warp
		}

		[SerializeField] private Type _Type;
		[SerializeField, HideInInspector] private int SizeY = 2;
	}
}
