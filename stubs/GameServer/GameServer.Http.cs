// A stand-in for the game's server: its HTTP transport on 127.0.0.1, through .NET's HttpListener.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed partial class GameServer
    {
        int _port;
        HttpListener _listener;

        /// <summary>The port; with port 0 a free one is taken at the first Start, and kept for restarts.</summary>
        public int Port { get { lock (_gate) return _port; } }

        /// <summary>"http://127.0.0.1:PORT/"; the client's relative "api/" goes after it.</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/";

        /// <summary>Starts listening (does nothing if already started).</summary>
        public void Start()
        {
            lock (_gate)
            {
                if (_listener != null) return;
                if (_port == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    _port = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                _listener = new HttpListener();
                _listener.Prefixes.Add(BaseUrl);
                _listener.Start();
                var listener = _listener;
                Task.Run(() => Listen(listener));
            }
        }

        /// <summary>Stops listening. State is kept; Start again reuses the port.</summary>
        public void Stop()
        {
            lock (_gate)
            {
                _listener?.Close();
                _listener = null;
            }
        }

        public void Dispose() => Stop();

        async Task Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; } // closed by Stop
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var p = new Dictionary<string, string>(StringComparer.Ordinal);
            ParseUrlEncoded(request.Url.Query.TrimStart('?'), p);
            if (request.HasEntityBody)
            {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                ParseUrlEncoded(reader.ReadToEnd(), p);
            }
            var found = request.Url.AbsolutePath == "/api/" || request.Url.AbsolutePath == "/api";
            var body = Encoding.UTF8.GetBytes(found ? HandleApi(request.HttpMethod, p) : Error(null, "not found: " + request.Url.AbsolutePath, "http"));
            DateTime now;
            lock (_gate) now = _clock();
            var response = context.Response;
            response.StatusCode = found ? 200 : 404;
            response.ContentType = "application/json; charset=utf-8";
            response.Headers["Date"] = (now.Kind == DateTimeKind.Local ? now.ToUniversalTime() : now).ToString("r", CultureInfo.InvariantCulture);
            response.ContentLength64 = body.Length;
            try { response.OutputStream.Write(body, 0, body.Length); }
            catch (Exception) { } // the client went away
            response.Close();
        }

        static void ParseUrlEncoded(string s, Dictionary<string, string> into)
        {
            foreach (var pair in s.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                into[Decode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
