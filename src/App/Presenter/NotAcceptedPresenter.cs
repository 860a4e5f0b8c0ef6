/*
 * Shows a "not accepted" message popup whose title and message text ids depend on the ShowType
 * passed in on open. InTime uses NotAccepted1 and NotAccepted2, and TimeOver uses NotAccepted3 and
 * NotAccepted4.
 */
using System;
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
    public class NotAcceptedPresenter : UIBase
    {
        public enum ShowType
        {
            InTime,
            TimeOver,
        }


        public class PopupParam
        {
            public ShowType ShowType { get; set; }
        }

        [SerializeField] private Text _TextTitle;
        [SerializeField] private Text _TextMessage;
        
        private void Start()
        {
            PopupParam param = null;
            OnOpen().Subscribe(_ =>
            {
                param = _PopupParam.GetParam<PopupParam>();

                // Any other value leaves the labels as they were.
                switch (param.ShowType)
                {
                    case ShowType.InTime:
                        _TextTitle.text = TextData.Get("NotAccepted1");
                        _TextMessage.text = TextData.Get("NotAccepted2");
                        break;


                    case ShowType.TimeOver:
                        _TextTitle.text = TextData.Get("NotAccepted3");
                        _TextMessage.text = TextData.Get("NotAccepted4");
                        break;
                }
            });
		}
	}
}
