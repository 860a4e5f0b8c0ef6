/*
 * Empty MonoBehaviour component with no fields or methods.
 */
namespace LansaNo.Develop {
	using DG.Tweening;
	using UnityEngine;
	using LansaNo.Core;
	using LansaNo.App.Gacha;
	using UnityEngine.UI;
	using UniRx;

	public class ShowInfo: MonoBehaviour {

	}
}
