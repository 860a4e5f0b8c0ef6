/*
 * Fades a full-screen black or white overlay as a singleton that survives scene loads. BlackIn and
 * WhiteIn take its alpha from 1 to 0, BlackOut and WhiteOut from 0 to 1, Update advances the alpha
 * by frame time, and OnGUI draws it. When the elapsed time reaches the duration, the stored
 * callback runs once. IsTransition turns false when a fade-out starts and true when a fade-in
 * ends. The last state persists, so the overlay stays covering after a fade-out.
 */
namespace LansaNo.Core{
	using UnityEngine;

	/// <summary>
	///フェード実装のマネージャー 
	/// </summary>
	public class FadeManager : Singleton<FadeManager> {

		//列挙型 Fade のメンバー
		enum Fade{
			None,		// フェードしていない
			FadeIn,		// フェードイン
			FadeOut,	// フェードアウト
			Max,		//最大値カウント用
		};

		//フェード用の設定
		Texture2D	_Texture;
		float		_FadeAlpha	 = 0.0f;	// フェードの不透明度
		bool		_IsFading	 = false;	// フェード中かどうか.
		Fade		_FadeState	 = Fade.None;
		float		_FadeSecMax	 = 0.0f;	//フェードの秒
		float		_FadeSec	 = 0.0f;	//フェードの経過時間
		UnityEngine.Events.UnityAction _CallbackFinished;//コールバック
		/// <summary>
		/// Grey level used for all three RGB channels: 0 gives black, 1 gives white.
		/// </summary>
		float		_Color		 = 0.0f;	//フェードの色

		public bool IsTransition{
			get;
			set;
		}

		/// <summary>フェードの状態.</summary>
		public bool IsFading {
			get { return _IsFading; }
		}

		/// <summary>設定初期化.</summary>
		public void Awake() {
			if (Instance != this){
				Destroy(gameObject);
				return;
			}
			DontDestroyOnLoad(gameObject);

            // One white pixel stretched over the screen, so GUI.color alone supplies both the tint
            // and the alpha.
            _Texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            _Texture.SetPixel(0, 0, Color.white);
            _Texture.Apply();
			IsTransition=true;
		}

		/// <summary>フェード.</summary>
		public void OnGUI() {

			if(_FadeState == Fade.None)
			{
				return;
			}
			//フェードの色を反映させる
			GUI.color = new Color(_Color, _Color, _Color, _FadeAlpha);
			//テクスチャ描画
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), _Texture);

		}

		/// <summary>更新.</summary>
		public void Update() {
			//指定秒経過でフェード終了
			switch (_FadeState) {
				case Fade.FadeIn:
				//フェードインはアルフファ　１から０に行く
						_FadeSec += Time.deltaTime;
						// Lerp clamps its factor to 0..1, so the alpha holds at 0 once the
						// duration has passed.
						_FadeAlpha = Mathf.Lerp(1, 0, _FadeSec/_FadeSecMax);	// フェードの不透明度
					break;

					case Fade.FadeOut:
				//フェードアウトはアルフファ　０から１に行く
						_FadeSec += Time.deltaTime;
						_FadeAlpha = Mathf.Lerp(0, 1, _FadeSec/_FadeSecMax);	// フェードの不透明度
					break;
			}

			// This stays true every frame after the end. The callback is still cleared after its
			// first call, unless it started a new fade, which resets _FadeSec and keeps the new
			// callback.
			if(_FadeSec >= _FadeSecMax)//指定秒経過したか.
			{
				_IsFading = false;	// フェード中かどうか.
				if(_FadeState == Fade.FadeIn)
				{
					IsTransition=true;
				}

				if(_CallbackFinished != null)
				{
					_CallbackFinished.Invoke();
					if(_IsFading == false)	//フェード開始2重防止対策
					{
						_CallbackFinished = null;
					}
				}
			}
		}

		/// <summary>.暗転からホワイトアウト処理.
		/// <returns></returns>
		//画面を黒からだんだん透明に
		public void BlackIn(float sec,UnityEngine.Events.UnityAction func=null) {
			_Color = 0f;

			// 透明度=1＝黒のフェードが外れる。
			if (_FadeState == Fade.FadeIn && !_IsFading){
				// Already faded in: the callback runs at once and no new fade starts.
				if(func!=null)
				{
					func.Invoke();
				}
				return;
			} else {
				_FadeState = Fade.FadeIn;
				_FadeSec = 0.0f;
				_FadeSecMax = sec;

				_CallbackFinished = func;
				_IsFading = true;
			}
			return;
		}
	
		/// <summary>.暗転からホワイトアウト
		/// <returns></returns>
		//画面をだんだん黒にしていく
		//func確実な時に使用
		public void BlackOut(float sec,UnityEngine.Events.UnityAction func=null) {
			_Color = 0f;


			//黒を薄くする順番の時
			if (_FadeState == Fade.FadeOut && !_IsFading){
				if(func!=null)
				{
					func.Invoke();
				}
				return;
			} else {
				_FadeState = Fade.FadeOut;
				_FadeSec = 0.0f;
				_FadeSecMax = sec;

				_CallbackFinished = func;
				_IsFading = true;
				IsTransition=false;
			}
			return;
		}

		/// <summary>.白からフェードイン処理.
		/// <returns></returns>
		//画面を真っ白からだんだん透明に
		public void WhiteIn(float sec,UnityEngine.Events.UnityAction func=null) {

			BlackIn(sec,func);
			// Set after BlackIn, which writes 0, so the white tint wins.
			_Color = 1f;
			return;
		}
	
		/// <summary>.白からフェードアウト
		/// <returns></returns>
		///画面をだんだん白にしていく
		public void WhiteOut(float sec,UnityEngine.Events.UnityAction func=null) {
			BlackOut(sec,func);
			_Color = 1f;
			return;
		}

	}
}
