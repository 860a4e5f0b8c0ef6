using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

using LansaNo.Core;
using UniRx.Triggers;

namespace LansaNo.App.Action.Gimmick
{
	/// <summary>
	/// A target that jumps away when touched. Its x position, floored, is the index of the collider
	/// slot it sits on.
	/// </summary>
	public class Stage4 : MonoBehaviour
	{
		[SerializeField]
		private GameObject _ColliderRoot;

		private void Start()
		{
			var colls = this._ColliderRoot.GetComponentsInChildren<Collider2D>().ToList();
		    var flags = new List<bool>(new bool[colls.Count]);
		    var idx = Mathf.FloorToInt(transform.position.x);
		    var stream = new Subject<int>();

		    colls.ForEach(y =>
		    {
		        // The index is looked up on each event, so colliders must stay in the same order
		        // as they were when gathered.
		        y.OnTriggerEnter2DAsObservable().Select(_ => colls.IndexOf(y)).Subscribe(x => stream?.OnNext(x));
		        y.OnTriggerExit2DAsObservable().Select(_ => colls.IndexOf(y)).Subscribe(x => flags[x] = false);
		    });

		    stream.Subscribe(x =>
		    {
		        flags[x] = true;
		        // A touch on the current slot or a neighbour triggers a jump, to the same slot when
		        // no inner slot is free with free neighbours. Slots touched further away are only
		        // recorded.
		        if (idx == x || idx - 1 == x || idx + 1 == x)
		        {
		            /*
		            ランダムなオブジェクトを取得する
		            */
		            idx = flags.Select((v, i) => new {Value = v, Index = i})
		                .Where(z => z.Index > 0 && z.Index < flags.Count - 1)
		                .Where(z => !z.Value)
		                .Where(z => !flags[z.Index - 1] && !flags[z.Index + 1])
		                .OrderBy(__ => Guid.NewGuid()).FirstOrDefault()?.Index ?? idx;
		            LeanTween.alpha(gameObject, 0, 0.1f).setOnComplete(() => {
		                // Adding 0.5 centres the object in the slot, so flooring x later gives
		                // back idx.
		                transform.SetPositionX(idx + 0.5f);
		                LeanTween.alpha(gameObject, 1, 0.1f);
		            });
		        }
		    });
		}
	}
}
