/*
 * Adjusts a needle box's children once on Awake, according to whether it is set to hide.
 */
using UnityEngine;
using LansaNo.Core;
using KoganeUnityLib;

namespace LansaNo.App.Action.Gimmick
{
	public class BoxNeedleEditor : MonoBehaviour
	{
		[SerializeField]
		private Vector2Int _BoxSize = Vector2Int.one;
		[SerializeField]
		private bool IsHide = true;

		private void Awake()
		{
			// A visible box disables its Trigger child and removes GimmickDefaultDisable from its
			// Needle and Dead children.
			if (!IsHide)
			{
				this.transform.Find("Trigger").gameObject.SetActive(false);
				this.transform.Find("Needle").RemoveComponent<GimmickDefaultDisable>();
				this.transform.Find("Dead").RemoveComponent<GimmickDefaultDisable>();
			}
		}
	}
}
