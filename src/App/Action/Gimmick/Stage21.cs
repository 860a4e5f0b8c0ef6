/*
 * Holds serialized roots, a clear wait time and transition objects for a stage, and Start sets up
 * nothing.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniRx.Triggers;

namespace LansaNo.App.Action.Gimmick
{
	public class Stage21 : MonoBehaviour
	{
		[SerializeField]
		private List<GameObject> _Roots;
		[SerializeField]
		private float _GameClearWaitSec = 2f;
		[SerializeField]
		private List<GameObject> _Transitions;

		private void Start()
		{
		}
	}
}
