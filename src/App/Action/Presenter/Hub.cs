/*
 * Wires the in-stage HUD buttons. The hint button pauses time and shows the Hint screen in its
 * Pause mode, and the home button changes to the Top scene. Home and retry are public so GameClear
 * can move them onto its own screen.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LansaNo.Ad;
using LansaNo.App.Action.Presenter;
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using LansaNo.Core;
using LansaNo.Utility;
using Button = UnityEngine.UI.Button;

/// <summary>
/// ハブ
/// </summary>
namespace LansaNo.App.Action.Presenter
{
    public class Hub : MonoBehaviour
    {
        [SerializeField] private GameObject _StarBar; //スターバー

		[SerializeField] private Button _BtnHint; // ヒントボタン

		public Button _BtnHome; // ホームボタン
		public Button _BtnRetry; // リトライボタン

		private static int _ClickCount;


		private void Awake()
		{
      
        }

        private void Start()
		{
			Stage stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();

			// ヒントボタン
			_BtnHint.OnClickAsObservable()
				.Subscribe(_ =>
				{
					// Disabled until Hint closes, so the screen cannot be opened twice at once;
					// the close callback re-enables it and resumes time.
					_BtnHint.interactable = false;
					TimeScaler.Pause();
					stage.IsTapHud = true;
					SoundManager.Instance.PlaySe(SoundManager.Se.VcPause);
					AdRectangle.Show();
					Hint._Type = Hint.Type.Pause;
					UIManager.Instance.Show(typeof(Hint).Name).SetClose(() =>
					{
						_BtnHint.interactable = true;
						TimeScaler.Resume();
						stage.IsTapHud = true;
						AdRectangle.Hide();
					});
				});
			// ホームボタン
			_BtnHome.OnClickAsObservable()
				.Subscribe(_ => Singleton<App.Manager.SceneManager>.Instance.Change(name: "Top"));
			// Draws the home and retry buttons above their siblings.
			_BtnHome.image.transform.SetAsLastSibling();
			_BtnRetry.image.transform.SetAsLastSibling();
		}
	}
}
