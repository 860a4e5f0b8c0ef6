/*
 * Typewriter text for a TextMesh, driven by per-frame UniRx streams. Run starts two Update
 * subscriptions that share the local isFinish flag. One reveals characters and sets isFinish when
 * the whole message is out. The other waits for isFinish and a tap release before calling back.
 * Each subscription disposes itself once its job is done.
 */
using System.Text;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;

namespace LansaNo.App.Timeline
{
    public class EventTextAnimation : MonoBehaviour
    {
        [SerializeField] private GameObject _Arrow;

        /// <summary>
        /// Shows the message a little at a time at speed characters per second. When the text is
        /// fully shown it displays the arrow, and the next tap release calls cb once. An empty
        /// message is shown at once.
        /// </summary>
        public void Run(string message, float speed, UnityAction cb)
        {
            var timer = 0.0f;
            var textMesh = this.GetComponent<TextMesh>();
            var isFinish = string.IsNullOrEmpty(message);
            textMesh.text = string.Empty;
            _Arrow.SetActive(isFinish);
            // Disposing inside its own handler makes cb fire only once, even if more taps follow.
            System.IDisposable clickDisposable = null;
            clickDisposable = this.UpdateAsObservable()
                .Where(_ => isFinish)
                .Where(_ => Input.GetMouseButtonUp(0))
                .Subscribe(_ =>
                {
                    cb?.Invoke();
                    clickDisposable.Dispose();
                });
            System.IDisposable updateDisposable = null;
            // The reveal stream pauses while Time.timeScale is 0.
            updateDisposable = this.UpdateAsObservable()
                .Where(_ => Time.timeScale > 0)
                .Where(_ => !isFinish)
                .Where(_ => !string.IsNullOrEmpty(message))
                .Subscribe(_ =>
                {
                    // A tap skips to the end of the text. The check timer > 0 ignores a release on
                    // the very first frame.
                    if (timer > 0 && Input.GetMouseButtonUp(0))
                    {
                        timer = message.Length;
                    }
                    timer += Time.deltaTime * speed;
                    // Rounding up shows a partly reached character. For example, at speed 10,
                    // after 0.25 seconds timer is 2.5, so 3 characters show.
                    var index = Mathf.CeilToInt(timer);
                    if (index >= message.Length)
                    {
                        index = message.Length;
                        isFinish = true;
                        updateDisposable.Dispose();
                        _Arrow.SetActive(true);
                    }

                    var txt = message.Substring(0, index);

                    // When the last shown character opens a rich-text tag, the reveal jumps past
                    // the matching closing tag so that no half tag ever shows. For example, in
                    // "a<b>c</b>d" with index 2, timer becomes 9 and "a<b>c</b>" shows.
                    var tagIndex = txt.LastIndexOf("<");
                    if (tagIndex >= 0 && tagIndex == txt.Length - 1)
                    {
                        tagIndex = message.IndexOf("</", tagIndex);
                        tagIndex = message.IndexOf(">", tagIndex + 1);
                        timer = tagIndex + 1;
                        txt = message.Substring(0, (int)timer);
                    }

                    var sb = new StringBuilder();
                    var encoding = Encoding.UTF8;
                    // Pads the hidden tail so the full text keeps its final layout. Newlines stay
                    // as they are, characters that take more than one UTF-8 byte become full-width
                    // spaces, and all others become plain spaces.
                    for (var i = txt.Length; i < message.Length; i++)
                    {
                        if (message[i] == '\n')
                        {
                            sb.Append(message[i]);
                        }
                        else
                        {
                            if (encoding.GetByteCount(message[i].ToString()) > 1)
                                sb.Append("\u3000");
                            else
                                sb.Append(" ");
                        }
                    }
                    txt += sb.ToString();
                    textMesh.text = txt;
                });
        }
    }
}
