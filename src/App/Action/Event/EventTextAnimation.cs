/*
 * Types out a TextMesh's text character by character once a message starts it, then waits for a
 * tap, or goes on at once when _IsAuto is set, before sending an event to _GameObject. Start
 * captures the text, clears it, and sets up two per-frame subscriptions that both wait for
 * _IsRunning: one types until isFinish, and the other fires only after that. OnReceive starts this
 * object and forwards the message to direct children that carry the same component. Taps are
 * ignored while the Stage reports the HUD as tapped.
 */
using System.Text;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Scene;
using UniRx;
using System;

namespace LansaNo.App.Action.Event
{
	public class EventTextAnimation : MonoBehaviour, IReceiveMessage
	{
		/// <summary>
		/// Characters typed per second.
		/// </summary>
		[SerializeField] private float _Speed = 10;
		[SerializeField] private GameObject _GameObject;
		[SerializeField] private bool _IsAuto;
		bool _IsRunning;

		void Start()
		{
			var timer = 0.0f;
			var textMesh = GetComponent<TextMesh>();
			var message = textMesh.text;
			// An empty text has nothing to type, so it is finished from the start.
			var isFinish = string.IsNullOrEmpty(message);
			var stage = GameObject.FindWithTag("Stage").GetComponent<Stage>();
			textMesh.text = string.Empty;

			// タップアニメ処理
			IDisposable tapDisposable = null;
			// This subscription disposes itself, so the event goes out a single time.
			tapDisposable = this.UpdateAsObservable()
				.Where(_ => _IsRunning)
				.Where(_ => isFinish)
				.Where(_ => !stage.IsTapHud)
				.Where(_ => Input.GetMouseButtonUp(0) || _IsAuto)
				.Subscribe(_ =>
				{
					_GameObject?.SendEvent();
					tapDisposable.Dispose();
				});

			IDisposable typingDisposable = null;
			typingDisposable =
			// テキストアニメ処理
			this.UpdateAsObservable()
				.Where(_ => _IsRunning)
				.Where(_ => Time.timeScale > 0)
				.Where(_ => !isFinish)
				.Where(_ => !string.IsNullOrEmpty(message))
				.Subscribe(_ =>
				{
					// スキップ
					if (timer > 0 && Input.GetMouseButtonUp(0) && !stage.IsTapHud)
					{
						// A tap after typing has begun (timer > 0) jumps timer to the full length,
						// so this frame shows the whole text.
						timer = message.Length;
					}

					// timer counts characters: at _Speed 10, after 0.25 s it is 2.5, and CeilToInt
					// shows 3 characters.
					timer += Time.deltaTime * _Speed;
					int shownLength = Mathf.CeilToInt(timer);

					if (shownLength >= message.Length)
					{
						shownLength = message.Length;
						isFinish = true;

						// Disposing ends typing for good, but the rest of this frame still runs
						// and writes the full text.
						typingDisposable.Dispose();
					}

					string msg = message.Substring(0, shownLength);

					// If the cut ends exactly on a "<" with a closing tag after it, the shown text is
					// extended to the end of that closing tag, so a tag is never shown half typed.
					int closeIndex = msg.LastIndexOf("<");
					if (closeIndex >= 0 && closeIndex == msg.Length - 1 && message.IndexOf("</", closeIndex) >= 0)
					{
						closeIndex = message.IndexOf("</", closeIndex);
						closeIndex = message.IndexOf(">", closeIndex + 1);
						// timer jumps past the whole tag. For example, message "ab<b>c</b>" cut at
						// "ab<" becomes "ab<b>c</b>", and timer becomes 10.
						timer = closeIndex + 1;
						msg = message.Substring(0, (int)timer);
					}

					var builder = new StringBuilder();

					var utf8 = Encoding.UTF8;
					// The untyped rest is padded so the layout holds: newlines stay, characters of
					// more than one UTF-8 byte become a full-width space, and all others become a
					// normal space.
					for (var i = msg.Length; i < message.Length; i++)
					{
						if (message[i] == '\n')
						{
							builder.Append(message[i]);
						}
						else if (utf8.GetByteCount(message[i].ToString()) > 1)
						{ // 全角の空白文字で代替
							builder.Append("　");
						}
						else
						{ // 半角の通常の空白文字
							builder.Append(" ");
						}
					}
					msg += builder.ToString();

					textMesh.text = msg;
				});
		}

		void IReceiveMessage.OnReceive()
		{
			_IsRunning = true;
			// Only direct children are visited, and each child that has this component is sent the
			// event.
			foreach (Transform child in transform)
			{
				child.GetComponent<EventTextAnimation>()?.gameObject.SendEvent();
			}
		}
	}
}
