// Replacement of UniRx's ObservableWWW: real HTTP through HttpClient. A relative URL is resolved
// against BaseUrl (a setting, pointed by the host at the game server). While a request is in
// flight each frame lasts its real 1/60 s; the reply is delivered on the main thread in a frame.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public class WWWErrorException : Exception
    {
        public WWWErrorException(WWW www) : base($"{www.url} answered {www.error}") { WWW = www; }
        public WWW WWW { get; }
    }

    public static class ObservableWWW
    {
        static readonly HttpClient Client = new HttpClient();

        /// <summary>The base that relative URLs are resolved against.</summary>
        public static string BaseUrl { get; set; } = "http://127.0.0.1:8080/";

        public static IObservable<WWW> GetWWW(string url) => Send(() => new HttpRequestMessage(HttpMethod.Get, Resolve(url)));

        public static IObservable<WWW> PostWWW(string url, WWWForm form) => Send(() => new HttpRequestMessage(HttpMethod.Post, Resolve(url))
        {
            Content = new ByteArrayContent(form.data) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } },
        });

        static Uri Resolve(string url) => new Uri(new Uri(BaseUrl), url);

        static IObservable<WWW> Send(Func<HttpRequestMessage> request) => Observable.Create<WWW>(observer =>
        {
            var cancel = new CancellationTokenSource();
            var world = Engine.World;
            var done = 0;
            Action end = () => { if (Interlocked.Exchange(ref done, 1) == 0) Engine.EndRealWork(); };
            Engine.BeginRealWork();
            var message = request();
            Client.SendAsync(message, cancel.Token).ContinueWith(async task =>
            {
                WWW www = null;
                Exception error = task.Exception?.InnerException;
                if (error == null && !task.IsCanceled)
                {
                    var response = task.Result;
                    var headers = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
                    www = new WWW(message.RequestUri.ToString(), (int)response.StatusCode, await response.Content.ReadAsByteArrayAsync(), headers);
                }
                Engine.Post(() =>
                {
                    end();
                    if (cancel.IsCancellationRequested || world != Engine.World) return;
                    if (www == null) observer.OnError(error ?? new OperationCanceledException());
                    else if (www.error != null) observer.OnError(new WWWErrorException(www));
                    else
                    {
                        observer.OnNext(www);
                        observer.OnCompleted();
                    }
                });
            });
            return Disposable.Create(() =>
            {
                cancel.Cancel();
                end();
            });
        });
    }
}
