/*
 * Shows the weekly login bonus board. Items are sorted by day number; days 1 to 4 are placed in
 * the first row and days 5 to 7 in the second. After one second it opens LoginBonusGetPresenter
 * for the item whose number equals Data.Count, and once that popup closes, a tap closes this
 * board. It also fills in the Monday to Sunday range of the current week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.Utility;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Scene;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Events;

namespace LansaNo.App.Presenter
{
	public class LoginBonusPresenter : UIBase
	{
		public class Data
		{
			/// <summary>
			/// The current login day; items with a number up to this one count as received.
			/// </summary>
			public int Count;
			public List<Api.LoginBonusItem> ItemList;
		}

		[SerializeField]
		private GameObject _PrefabItem;

		[SerializeField]
		private Text _TextPeriod;

		[SerializeField]
		private Transform _Layout1;
		[SerializeField]
		private Transform _Layout2;
		
		private void Start()
		{
			OnOpen().Subscribe(_ =>
			{
				var data = _PopupParam.GetParam<Data>();

				data.ItemList.Sort((a, b) => a.number - b.number);

				// GetRange needs at least 7 items after sorting, and it throws if fewer are given.
				data.ItemList.GetRange(0, 4).ForEach(x => Instantiate(_PrefabItem, _Layout1).GetComponent<LoginBonusItem>().Set(x, data.Count));
				data.ItemList.GetRange(4, 3).ForEach(x => Instantiate(_PrefabItem, _Layout2).GetComponent<LoginBonusItem>().Set(x, data.Count));

				Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(1f)).Take(1)
				.Subscribe(__ =>
				{
					// Arms tap-to-close 0.3 seconds after it is called; it runs when the get popup
					// closes, or at once if there is no item for today.
					UnityAction end = () =>
					{
						this.UpdateAsObservable()
						.Delay(TimeSpan.FromSeconds(0.3f))
						.Where(___ => Input.GetMouseButtonUp(0))
						.Subscribe(___ =>
						{
							Close();
						})
							.AddTo(this);
					};
					var param = new PopupParam();
					var item = data.ItemList.FirstOrDefault(x => x.number == data.Count);
					if (item != null) {
						param.SetParam<Api.LoginBonusItem>(item);
						param.SetClose(end);
						UIManager.Instance.Show(nameof(LoginBonusGetPresenter), param);
					} else {
						end();
					}
				})
				.AddTo(this);

                string text = TextData.Get("LoginBonus4");
                var nowJst = Singleton<TimeManager>.Instance.NowDateTime;
                // The week runs from Monday to Sunday; DayOfWeek has Sunday as 0, so a Sunday
                // counts as day 7, the last of its week.
                var day = nowJst.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)nowJst.DayOfWeek;
                // For example, on a Wednesday, day is 3, so the week starts 2 days earlier on
                // Monday and ends 4 days later on Sunday.
                var nowJstWeekFirst = nowJst.AddDays(1 - day);
                var nowJstWeekEnd = nowJst.AddDays(7 - day);

                text = text.Replace("{s}", nowJstWeekFirst.ToShortDateString());
				text = text.Replace("{e}", nowJstWeekEnd.ToShortDateString());

                _TextPeriod.text = text;
			});
		}

	}
}
