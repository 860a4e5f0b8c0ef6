/*
 * Shows a network error popup: on each open it reads the ApiResult passed to the popup and puts
 * the text NetworkStatus gives for it into the message label.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Network;
using UnityEngine.Events;
using LansaNo.Core.UI;
using LansaNo.Core;
using UniRx;

namespace LansaNo.App.Presenter
{
    public class Error : UIBase
    {

        [SerializeField] private Text _TextMessage;

        private void Start()
        {
            OnOpen().Subscribe(_=>
            {
                var result = _PopupParam.GetParam<ApiResult>();
                _TextMessage.text = NetworkStatus.Text(result);
            });
        }

    }
}
