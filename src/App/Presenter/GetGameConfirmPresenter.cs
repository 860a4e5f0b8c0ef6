/*
 * A popup presenter with no behaviour of its own; its buttons and result are handled by the popup
 * system.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.Core;
using LansaNo.Core.UI;
using LansaNo.App.Manager;
using LansaNo.App.Gacha;
using LansaNo.App.Network;
using LansaNo.Utility;
using UniRx;

namespace LansaNo.App.Presenter
{
    public class GetGameConfirmPresenter : UIBase
    {
		private void Start()
		{
		}
	}
}
