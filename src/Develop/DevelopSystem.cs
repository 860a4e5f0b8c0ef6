/*
 * Debug overlay singleton built on a static table of settings, each an integer ReactiveProperty
 * looked up by ContentId. OnGUI lists the settings as buttons laid out for 1080x1920, and a press
 * cycles a value. SetSetting, called from Start, subscribes reactions that mark every stage
 * cleared, reset stage progress or hide the HUD. Other code reads or drives the same values
 * through GetValue, IsOn, SetValue and GetEventChangeValue. Update shows an averaged frame rate
 * while the FPS setting is on.
 */
namespace LansaNo.Develop {
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using System;
	using UniRx;
	using LansaNo.Core;
	using LansaNo.App.Manager;
	using static LansaNo.App.Scene.Stage;
	using LansaNo.Data;

	public class DevelopSystem : Singleton<DevelopSystem>
	{
		// 0.5秒ごとに平均FPSを計算する
		private const float Interval = 0.5f;

		[SerializeField]
		private DataStage _DataStage;

		[SerializeField]
		private GameObject _UI;

		[SerializeField]
		private Text _TextFps;

		[SerializeField]
		private Text _TextUserID;

		private float _OldTime;

		private int _Frame;

		private float _FrameRate;

		[SerializeField]
		private Canvas _Canvas;

		// デバッグ設定.
		public enum ContentId
		{
			/// <summary> FPSを表示するか.</summary>
			Fps,
			/// <summary> デバッグ情報.</summary>
			ShowDebugInfo,
			/// <summary> 広告.</summary>
			Ads,
			/// <summary> OP.</summary>
			Opening,
			/// <summary> ステージ全クリア.</summary>
			StageAllClear,
			/// <summary> HUD非表示.</summary>
			HudOff,
			/// <summary> ステージ初期化.</summary>
			InitializeStage,
			/// <summary> 最大デバッグ項目.</summary>
			Max,
		}

		// デバッグ設定クラス.
		private class DebugSetting
		{
			// メニューの表示名.
			public string Name { get; set; }

			// 設定項目.
			public delegate string DelegateText();
			public DelegateText GetText { get; set; }
			// 設定値.
			public ReactiveProperty<int> StreamChangeValue { get; }
			// 設定項目の最大.
			public int MaxValue { get; set; } = 2;

			// デバッグ設定クラス.
			public DebugSetting(string name, int initValue = 0)
			{
				Name = name;
				StreamChangeValue = new ReactiveProperty<int>(initValue);
			}
		}

		// デバッグ設定項目リスト.
		private static readonly DebugSetting[] _DebugSetting =
		{
			new DebugSetting("FPS表示", 1),
			new DebugSetting("デバッグ表示", 0),
			new DebugSetting("広告表示", 1),
			new DebugSetting("OP", 0),
			new DebugSetting("ステージ全クリア"),
			new DebugSetting("HUD表示なし"),
			new DebugSetting("ステージ初期化"),
		};

		private void SetSetting()
		{
			// Kept outside the handler so a HUD found while active can be re-enabled later, since
			// FindWithTag returns only active objects.
			GameObject hud = null;

			// クリア
			_DebugSetting[(int)ContentId.StageAllClear].StreamChangeValue
				.Where(x => x != 0)
				.Subscribe(_ =>
				{
					// Runs on each change to a nonzero value; switching back to 0 leaves the save
					// data as it is. Each entry's StageNo indexes the saved stage table.
					_DataStage.Order.ForEach(x =>
					{
						var no = x.StageNo;
						SaveManager.Instance.Game.Stage[no].IsRelease = true;
						SaveManager.Instance.Game.Stage[no].IsClear = true;
					});
				});

			// 初期化.
			_DebugSetting[(int)ContentId.InitializeStage].StreamChangeValue
				.Where(x => x != 0)
				.Subscribe(_ =>
				{
					foreach (Level level in Enum.GetValues(typeof(Level)))
					{
						var stages = _DataStage.Order.FindAll(x => x.Level.Equals(level));

						// Non-DEBUG levels keep only entries whose LevelNo is at most
						// App.Define.InitialReleaseStageCount released. DEBUG entries are all
						// released, and every entry loses its clear flag and checkpoint.
						if (level != Level.DEBUG)
						{
							stages.ForEach(x =>
							{
								var no = x.StageNo;
								if (x.LevelNo <= App.Define.InitialReleaseStageCount)
								{	//各レベルの3面までは解放
									SaveManager.Instance.Game.Stage[no].IsRelease = true;
								}
								else
                                {
									SaveManager.Instance.Game.Stage[no].IsRelease = false;
								}
								SaveManager.Instance.Game.Stage[no].IsClear = false;
								SaveManager.Instance.Game.Stage[no].CheckPointNo = 0;
							});
						}
						else
						{
							stages.ForEach(x =>
							{
								var no = x.StageNo;
								SaveManager.Instance.Game.Stage[no].IsRelease = true;
								SaveManager.Instance.Game.Stage[no].IsClear = false;
								SaveManager.Instance.Game.Stage[no].CheckPointNo = 0;
							});
                        }
                    }
				});


			// HUD非表示.
			_DebugSetting[(int)ContentId.HudOff].StreamChangeValue
				.Subscribe(x =>
				{
					// Also runs at subscription with the initial 0, so the HUD is shown when
					// found; a value of 1 hides it.
					var found = GameObject.FindWithTag("Canvas/Hud");
					if (found != null)
						hud = found;

					if (hud != null)
						hud.SetActive((x == 0));
				});
		}

		// デバッグ設定の値ストリームを取得.
		public IObservable<int> GetEventChangeValue(ContentId id)
		{
			// Entries are found by position, so the array order must match ContentId. Max equals
			// the entry count, 7, and lies outside the array.
			return _DebugSetting[(int)id].StreamChangeValue;
		}

		// デバッグ設定の値ストリームを削除.
		public void RemoveEventChangeValue(ContentId id)
		{
			// Disposing ends the stream for all its subscribers. Since the array is static, this
			// holds for every later user of the id.
			_DebugSetting[(int)id].StreamChangeValue.Dispose();
		}

		// デバッグ設定の値を設定.
		public void SetValue(ContentId id, int value)
        {
			_DebugSetting[(int)id].StreamChangeValue.Value = value;
		}

		// デバッグ設定の　ONかどうか取得
		public bool IsOn(ContentId id)
		{
			return _DebugSetting[(int)id].StreamChangeValue.Value != 0;
		}

		// デバッグ設定の値を取得.
		public int GetValue(ContentId id)
		{
			return _DebugSetting[(int)id].StreamChangeValue.Value;
		}

		/// <summary>削除しておくこと.</summary>
		void Awake()
        {
			// Unity defers the removal until the end of the current frame.
			if (gameObject != null)
				Destroy(gameObject);
		}

		// Use this for initialization
		void Start()
		{
			_OldTime = Time.realtimeSinceStartup;

			//  デバッグ設定初期化.
			SetSetting();
		}

		// Update is called once per frame
		void Update()
		{
			if (IsOn(ContentId.Fps))
			{
				++_Frame;

				// Real time ignores Time.timeScale, so the rate still updates while the menu
				// pauses the game. Example: 30 frames over 0.5 s gives FPS:60.00.
				var time = Time.realtimeSinceStartup - _OldTime;
				if (time >= Interval)
				{
					_FrameRate = _Frame / time;
					_TextFps.text = string.Format("FPS:{0:f2}", _FrameRate);
					_OldTime = Time.realtimeSinceStartup;
					_Frame = 0;
				}
			}
			else
			{
				_TextFps.text = "";
			}

			// メインカメラが無い場合は適当になんか持ってくる
			if (_Canvas.worldCamera == null)
			{
				_Canvas.worldCamera = UnityEngine.Camera.main;
			}
		}

		// タップ( UI内で何処でもタップできる領域付き ).
		public void OnTapMenu()
		{
			if (_UI.activeSelf == false)
			{	//非表示中

				// Opening freezes scaled time; closing always sets the scale to 1, not to any
				// earlier value.
				Time.timeScale = 0f;
				_UI.SetActive(true);
				_TextUserID.text="user_id : "+SaveManager.Instance?.Gacha.UserId;
				
			}
			else
			{	//表示中

				Time.timeScale = 1f;
				_UI.SetActive(false);
			}
		}

		public void OnGUI()
		{
			if( _UI.activeSelf == false ){
				return;	
			}

			// Example: a 540x960 screen gives a scale of 0.5, so the first row placed at y 250
			// appears at y 125.
			var parentScale = 
				new Vector2(
					Screen.width / 1080.0f,
					Screen.height / 1920.0f);

			GUIUtility.ScaleAroundPivot(parentScale, Vector2.zero);

			// Textの設定
			var style = new GUIStyleState();
			var labelStyle = new GUIStyle();
			style.textColor = Color.white;
			labelStyle.fontSize = 50;
			labelStyle.normal = style;

			var pos = new Vector2(100, 250);
			var size = new Vector2(840, 67);
			foreach (var setting in _DebugSetting)
			{
				if (string.IsNullOrEmpty(setting.Name))
				{
					pos.y += size.y;
					continue;
				}

				var content = (setting.GetText != null) ? setting.GetText() : (setting.StreamChangeValue.Value != 0) ? "ON" : "OFF";
				GUI.Label(new Rect(new Vector2(pos.x + 500, pos.y), size), content, labelStyle);

				if (GUI.Button(new Rect(pos, size), setting.Name, labelStyle))
				{
					// With the default MaxValue of 2 the value toggles: 1 becomes (1+1)%2 = 0.
					setting.StreamChangeValue.Value = (setting.StreamChangeValue.Value + 1) % setting.MaxValue;
				}
				pos.y += size.y;
			}

			GUI.matrix = Matrix4x4.identity;
		}
	}
}
