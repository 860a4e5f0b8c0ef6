// Stand-in for the unity-webview plug-in's WebViewObject: no browser; it records the URLs it
// loads (and logs them), the scripts it is asked to run and its visibility, and hands the page's messages back to
// the game through Receive (as a page's Unity.call would).
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> _callback, _error, _loaded;

    public List<string> LoadedUrls { get; } = new List<string>();
    public List<string> Scripts { get; } = new List<string>();
    public bool Visible { get; private set; }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> ld = null, bool enableWKWebView = false)
    {
        _callback = cb;
        _error = err;
        _loaded = ld;
    }

    /// <summary>Loads the page; a relative URL is resolved against the server's base URL.</summary>
    public void LoadURL(string url)
    {
        var full = new Uri(new Uri(UniRx.ObservableWWW.BaseUrl), url).ToString();
        LoadedUrls.Add(full);
        Debug.Log("[webview] loads " + full);
        _loaded?.Invoke(full);
    }

    public void EvaluateJS(string js) => Scripts.Add(js);
    public void SetVisibility(bool visible)
    {
        if (visible != Visible) Debug.Log(visible ? "[webview] shown" : "[webview] hidden");
        Visible = visible;
    }
    public bool GetVisibility() => Visible;
    public void SetMargins(int left, int top, int right, int bottom) { }

    /// <summary>A message from the page, such as "close" or "success".</summary>
    public void Receive(string message) => _callback?.Invoke(message);
}
