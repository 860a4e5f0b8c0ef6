/*
 * Hands a pipe warp to the object tagged "Player". The target transform, sorting layer name and
 * order, entry and exit pipe directions, a delay, and the _MiddleAct and _CompleteAct event lists
 * all pass unchanged to SetWarpPipe. Nothing happens if no object carries that tag.
 */
using System.Collections.Generic;
using UnityEngine;
using LansaNo.App.Action.Player;

namespace LansaNo.App.Action.Event
{
	public class EventWarpPipe : MonoBehaviour, IReceiveMessage
	{
		[SerializeField] private Transform _Trans;
		[SerializeField] private string _LayerNamer;
		[SerializeField] private int _Order;
		[SerializeField] private PipeDir _PipeFrom;
		[SerializeField] private PipeDir _PipeTo;
		[SerializeField] private float _Delay;
		[SerializeField] private List<GameObject> _MiddleAct;
		[SerializeField] private List<GameObject> _CompleteAct;

		void IReceiveMessage.OnReceive()
		{
			GameObject.FindWithTag("Player")?.
				GetComponent<Player.Player>().SetWarpPipe(_Trans, _LayerNamer,
				_Order, _PipeFrom, _PipeTo,	_Delay, _MiddleAct, _CompleteAct);
		}
	}
}
