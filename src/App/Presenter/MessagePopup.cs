/*
 * A generic message popup with one or two buttons, set up through its nested PopupParam. On each
 * open the captured param is replaced, every button is hidden, and the buttons are shown again
 * with their label text for the chosen ShowType. A click runs the matching callback; unless
 * IsContinue is set, it then clears the param and closes the popup. Clicks arriving while the
 * param is null are ignored by the Where filters. GetParamOne and GetParamTwo build ready-made
 * params for the two button layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LansaNo.Core.UI;
using LansaNo.Utility;
using UniRx;

namespace LansaNo.App.Presenter
{
    public class MessagePopup : UIBase
    {
        public enum ShowType
        {
            One,
            Two,
            /// <summary>
            /// Shows no buttons; the popup then has to be closed by its caller.
            /// </summary>
            None
        }

        /// <summary>
        /// Inside this class the name PopupParam refers to this nested type rather than the Core.UI
        /// one, so the GetParam call below reads this type.
        /// </summary>
        public class PopupParam
        {
            public ShowType ShowType { get; set; }
            public string Title { get; set; }
            public string Message { get; set; }
            
            /// <summary>
            /// Text ids looked up through TextData, not literal labels; id 0 is for the center or
            /// left button and id 1 is for the right button.
            /// </summary>
            public string BtnTextId0 { get; set; }
            public UnityAction Callback0 { get; set; }

            public string BtnTextId1 { get; set; }
            public UnityAction Callback1 { get; set; }
            /// <summary>
            /// When true, a click runs its callback but keeps the popup open with the same param.
            /// </summary>
            public bool IsContinue { get; set; }
        }

        [SerializeField] private Text _TextTitle;
        [SerializeField] private Text _TextMessage;
        [SerializeField] private Button _BtnLeft;
        [SerializeField] private Button _BtnRight;
        [SerializeField] private Button _BtnCenter;
        
        private void Start()
        {
            PopupParam param = null;
            OnOpen().Subscribe(_ =>
            {
                param = _PopupParam.GetParam<PopupParam>();

                // The left and right buttons may be unassigned, so they are null-checked here and
                // in the switch.
                _BtnLeft?.gameObject.SetActive(false);
                _BtnRight?.gameObject.SetActive(false);
                _BtnCenter?.gameObject.SetActive(false);

                _TextTitle.text = param.Title;
                _TextMessage.text = param.Message;

                switch (param.ShowType)
                {
                    case ShowType.One:
                        if (_BtnCenter)
                        {
                            _BtnCenter.gameObject.SetActive(true);
                            _BtnCenter.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);
                        }
                        break;

                    case ShowType.Two:
                        if (_BtnLeft)
                        {
                            _BtnLeft.gameObject.SetActive(true);
                            _BtnLeft.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);
                        }
                        if (_BtnRight)
                        {
                            _BtnRight.gameObject.SetActive(true);
                            _BtnRight.gameObject.GetChildText().text = TextData.Get(param.BtnTextId1);
                        }
                        break;
                }
            });

            // The center button is required here, while the left and right buttons are optional;
            // Callback0 runs from the center button and from the left one.
            _BtnCenter.OnClickAsObservable().Merge(_BtnLeft ? _BtnLeft.OnClickAsObservable() : Observable.Empty<Unit>()).ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_ => param != null).Subscribe(_ =>
            {
                // The callback runs before the popup closes, so it can still act while the popup
                // is open.
                param.Callback0?.Invoke();
                if (!param.IsContinue)
                {
                    param = null;
                    Close();
                }
                PlaySeDecide();
            });

            _BtnRight?.OnClickAsObservable().ThrottleFirst(System.TimeSpan.FromSeconds(0.1f)).Where(_ => param != null).Subscribe(_ =>
            {
                param.Callback1?.Invoke();
                if (!param.IsContinue)
                {
                    param = null;
                    Close();
                }
                PlaySeDecide();
            });
        }

        /// <summary>
        /// A single-button popup whose center button uses the Common_Ok text id and has no callback
        /// unless one is set afterwards.
        /// </summary>
        public static PopupParam GetParamOne(string title, string msg)
        {
            return new PopupParam()
            {
                ShowType = ShowType.One,
                Title = title,
                Message = msg,
                BtnTextId0 = "Common_Ok",
            };
        }

        /// <summary>
        /// The two ids label the left and right buttons in that order, matching Callback0 and
        /// Callback1.
        /// </summary>
        public static PopupParam GetParamTwo(string title, string msg, string btnid0, string btnid1)
        {
            return new PopupParam()
            {
                ShowType = ShowType.Two,
                Title = title,
                Message = msg,
                BtnTextId0 = btnid0,
                BtnTextId1 = btnid1,
            };
        }
    }
}
