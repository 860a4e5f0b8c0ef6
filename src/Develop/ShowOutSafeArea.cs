/*
 * Empty MonoBehaviour component declaring no fields or methods.
 */
namespace LansaNo.Develop {
	using UnityEngine;
	
	public class ShowOutSafeArea: MonoBehaviour {
	}
}
