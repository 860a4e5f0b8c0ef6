/*
 * Each instance appends its _ActName to a shared list; when it holds six entries, matches against
 * the fixed sequence are counted position by position, and _CorrectAct gets an event when all six
 * match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LansaNo.App.Action.Gimmick
{
	public class Stage235Gimmick : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private string _ActName = null;
		[SerializeField] private GameObject _CorrectAct = null;

		private readonly List<string> _CorrectActList = new List<string>(6) { "↑", "↑", "↓", "↑", "↑", "↑" };
		/// <summary>
		/// Static, so the list and count are shared by every instance and reset by each Start.
		/// </summary>
		private static List<string> _ActList = new List<string>();
		private static int _Index = 0;

		private void Start()
		{
			_ActList.Clear();
			_Index = 0;
		}

		public void OnReceive()
		{
			_ActList.Add(_ActName);
			if (_ActList.Count == _CorrectActList.Count)
			{
				for (int i = 0; i < _ActList.Count; i++)
				{
					if (_ActList[i].Equals(_CorrectActList[i]))
					{
						_Index++;
					}
				}
				if (_Index == _CorrectActList.Count)
				{
					_CorrectAct?.SendEvent();
				}
			}
		}
	}
}
