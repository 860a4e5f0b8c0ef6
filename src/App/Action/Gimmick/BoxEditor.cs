/*
 * Holds editor-only serialized settings for a box gimmick: a Box or Hidden type that defaults to
 * Hidden, and sizes.
 */
using UnityEngine;
using LansaNo.Core;

namespace LansaNo.App.Action.Gimmick
{
	public class BoxEditor : MonoBehaviour
	{
		[SerializeField]
		private Type _Type = Type.Hidden;
		[SerializeField, HideInInspector]
		private int SizeX = 1;
		[SerializeField, HideInInspector]
		private Vector2Int Size = new Vector2Int(1, 1);

		public enum Type
		{
			Box,
			Hidden,
		}
	}
}
