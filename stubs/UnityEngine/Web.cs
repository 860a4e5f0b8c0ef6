// Stand-in for Unity's WWW and WWWForm: a finished request's reply (text and headers, whose
// names are upper-cased as Unity's WWW does) and a form sent as application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public IReadOnlyList<KeyValuePair<string, string>> Fields => _fields;
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    public class WWW : IDisposable
    {
        public WWW(string url, int status, byte[] bytes, Dictionary<string, string> headers)
        {
            this.url = url;
            responseCode = status;
            this.bytes = bytes ?? new byte[0];
            responseHeaders = headers.ToDictionary(x => x.Key.ToUpperInvariant(), x => x.Value);
        }

        public string url { get; }
        public int responseCode { get; }
        public byte[] bytes { get; }
        public string text => Encoding.UTF8.GetString(bytes);
        public Dictionary<string, string> responseHeaders { get; }
        /// <summary>
        /// isDone is fixed at true in this stub, whereas Unity's WWW reports false until its
        /// download has finished.
        /// </summary>
        public bool isDone => true;
        public string error => responseCode >= 200 && responseCode < 300 ? null : $"{responseCode}";
        public void Dispose() { }
    }
}
