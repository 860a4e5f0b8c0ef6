/*
 * At scene start, reads the saved CheckPointNo for the current stage and, for each entry with that
 * number, sets each listed object active or inactive and sends an event to each action object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using KoganeUnityLib;
using LansaNo.App.Scene;
using LansaNo.App.Manager;

namespace LansaNo.App.Action.Gimmick
{
	public class StageCheckPoint : MonoBehaviour
	{
		[Serializable]
		public class Target
		{
			public GameObject _GameObject;
			public bool _Value;
		}

		[Serializable]
		public class Data
		{
			public int _CheckPointNo;
			public List<Target> _Target;
			public List<GameObject> _Action;
		}

		[SerializeField] private List<Data> _TargetList;

		private void Start()
		{
			if (_TargetList == null) return;
			var stageNo = GameObject.FindWithTag("Stage").GetComponent<Stage>().StageNo;
			var checkPoint = SaveManager.Instance.Game.Stage[stageNo].CheckPointNo;
			// A negative checkpoint number leaves every object as placed.
			if (checkPoint >= 0)
			{
				_TargetList.ForEach(x =>
				{
					if (x._CheckPointNo == checkPoint)
					{
						foreach (Target t in x._Target)
						{
							if (t._GameObject != null)
							{
								// Any GimmickDefaultDisable component is removed before the saved
								// active state is applied.
								if (t._GameObject.HasComponent<GimmickDefaultDisable>())
								{
									t._GameObject.RemoveComponent<GimmickDefaultDisable>();
								}
								t._GameObject.SetActive(t._Value);
							}
						}
						x._Action.ForEach(a => a?.SendEvent());
					}
				});
			}
		}
	}
}
