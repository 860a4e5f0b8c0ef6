// A stand-in for the game's server: the minimal HTTP/1.1 transport on 127.0.0.1 (TcpListener).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    // TcpListener rather than HttpListener: HttpListener cannot bind port 0, so taking a free port
    // would need a probe-then-bind race; a listening socket on port 0 has none.
    public sealed partial class GameServer
    {
        const int MaxHeaderBytes = 64 * 1024;
        const int MaxBodyBytes = 1024 * 1024;

        int _port;
        TcpListener _listener;
        CancellationTokenSource _cts;
        Task _acceptLoop;
        readonly HashSet<TcpClient> _connections = new HashSet<TcpClient>();

        /// <summary>The port; with port 0 it is known after the first Start, and kept for restarts.</summary>
        public int Port { get { lock (_gate) return _port; } }

        /// <summary>"http://127.0.0.1:PORT/"; the client's relative "api/" goes after it.</summary>
        public string BaseUrl => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/";

        /// <summary>Starts listening (does nothing if already started).</summary>
        public void Start()
        {
            lock (_gate)
            {
                if (_listener != null) return;
                var listener = new TcpListener(IPAddress.Loopback, _port);
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                _listener = listener;
                _port = ((IPEndPoint)listener.LocalEndpoint).Port;
                _cts = new CancellationTokenSource();
                var ct = _cts.Token;
                _acceptLoop = Task.Run(() => AcceptLoop(listener, ct));
            }
        }

        /// <summary>Stops listening and closes open connections. State is kept; Start again reuses the port.</summary>
        public void Stop()
        {
            Task loop;
            lock (_gate)
            {
                if (_listener == null) return;
                _cts.Cancel();
                _listener.Stop();
                foreach (var c in _connections) c.Close();
                _connections.Clear();
                loop = _acceptLoop;
                _listener = null;
                _acceptLoop = null;
                _cts.Dispose();
                _cts = null;
            }
            try { loop?.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
        }

        public void Dispose() => Stop();

        async Task AcceptLoop(TcpListener listener, CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(ct).ConfigureAwait(false); }
                catch (Exception) { return; } // stopped
                lock (_gate)
                {
                    if (ct.IsCancellationRequested) { client.Close(); return; }
                    _connections.Add(client);
                }
                _ = Task.Run(() => Serve(client, ct));
            }
        }

        async Task Serve(TcpClient client, CancellationToken ct)
        {
            try
            {
                client.NoDelay = true;
                var stream = client.GetStream();
                var reader = new RequestReader(stream);
                while (!ct.IsCancellationRequested)
                {
                    Request req;
                    try { req = await reader.ReadAsync(ct).ConfigureAwait(false); }
                    catch (BadRequestException e)
                    {
                        await WriteAsync(stream, e.Code, ErrorBody(e.Message), true, ct).ConfigureAwait(false);
                        return;
                    }
                    if (req == null) return; // closed by the client
                    var (code, body) = Route(req);
                    await WriteAsync(stream, code, body, req.Close, ct).ConfigureAwait(false);
                    if (req.Close) return;
                }
            }
            catch (Exception) { } // connection reset, or closed by Stop
            finally
            {
                lock (_gate) _connections.Remove(client);
                client.Close();
            }
        }

        (int, string) Route(Request req)
        {
            int q = req.Target.IndexOf('?');
            var path = q < 0 ? req.Target : req.Target.Substring(0, q);
            var query = q < 0 ? "" : req.Target.Substring(q + 1);
            // An absolute-form target ("http://host/api/") is cut to its path.
            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                int s = path.IndexOf('/', 7);
                path = s < 0 ? "/" : path.Substring(s);
            }
            if (path != "/api/" && path != "/api")
                return (404, ErrorBody("not found: " + path));
            if (req.Method != "GET" && req.Method != "POST")
                return (405, ErrorBody("method not allowed: " + req.Method));

            var p = new Dictionary<string, string>(StringComparer.Ordinal);
            Form.ParseUrlEncoded(query, p);
            if (req.Method == "POST" && req.Body.Length > 0)
            {
                var type = req.Header("content-type") ?? "";
                if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
                    Form.ParseMultipart(req.Body, type, p);
                else
                    Form.ParseUrlEncoded(Encoding.UTF8.GetString(req.Body), p);
            }
            return (200, HandleApi(req.Method, p));
        }

        static string ErrorBody(string message) => Error(null, message, "http");

        async Task WriteAsync(Stream stream, int code, string body, bool close, CancellationToken ct)
        {
            DateTime now;
            lock (_gate) now = _clock();
            now = now.Kind == DateTimeKind.Local ? now.ToUniversalTime() : DateTime.SpecifyKind(now, DateTimeKind.Utc);
            var bytes = Encoding.UTF8.GetBytes(body);
            var reason = code switch { 200 => "OK", 400 => "Bad Request", 404 => "Not Found", 405 => "Method Not Allowed", 413 => "Payload Too Large", _ => "Error" };
            var head = new StringBuilder()
                .Append("HTTP/1.1 ").Append(code.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(reason).Append("\r\n")
                .Append("Date: ").Append(now.ToString("r", CultureInfo.InvariantCulture)).Append("\r\n")
                .Append("Content-Type: application/json; charset=utf-8\r\n")
                .Append("Content-Length: ").Append(bytes.Length.ToString(CultureInfo.InvariantCulture)).Append("\r\n")
                .Append("Cache-Control: no-cache\r\n")
                .Append(close ? "Connection: close\r\n" : "Connection: keep-alive\r\n")
                .Append("\r\n").ToString();
            var h = Encoding.ASCII.GetBytes(head);
            var all = new byte[h.Length + bytes.Length];
            Buffer.BlockCopy(h, 0, all, 0, h.Length);
            Buffer.BlockCopy(bytes, 0, all, h.Length, bytes.Length);
            await stream.WriteAsync(all, 0, all.Length, ct).ConfigureAwait(false);
            await stream.FlushAsync(ct).ConfigureAwait(false);
        }

        sealed class BadRequestException : Exception
        {
            public readonly int Code;
            public BadRequestException(string message, int code = 400) : base(message) { Code = code; }
        }

        sealed class Request
        {
            public string Method, Target, Version;
            public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
            public byte[] Body = Array.Empty<byte>();
            public string Header(string name)
            {
                foreach (var h in Headers) if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
                return null;
            }
            public bool Close
            {
                get
                {
                    var c = Header("connection") ?? "";
                    if (c.IndexOf("close", StringComparison.OrdinalIgnoreCase) >= 0) return true;
                    return Version == "HTTP/1.0" && c.IndexOf("keep-alive", StringComparison.OrdinalIgnoreCase) < 0;
                }
            }
            public bool ExpectContinue => string.Equals(Header("expect"), "100-continue", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Reads requests one after another from a kept-alive connection.</summary>
        sealed class RequestReader
        {
            readonly Stream _stream;
            byte[] _buf = new byte[8192];
            int _start, _end;

            public RequestReader(Stream stream) { _stream = stream; }

            async Task<bool> FillAsync(CancellationToken ct)
            {
                if (_start > 0 && _start == _end) { _start = _end = 0; }
                if (_end == _buf.Length)
                {
                    if (_start > 0) { Buffer.BlockCopy(_buf, _start, _buf, 0, _end - _start); _end -= _start; _start = 0; }
                    else Array.Resize(ref _buf, _buf.Length * 2);
                }
                int n = await _stream.ReadAsync(_buf, _end, _buf.Length - _end, ct).ConfigureAwait(false);
                if (n <= 0) return false;
                _end += n;
                return true;
            }

            /// <summary>A line without its CRLF, or null at the end of the stream.</summary>
            async Task<string> ReadLineAsync(CancellationToken ct)
            {
                int scanned = _start;
                while (true)
                {
                    int i = Array.IndexOf(_buf, (byte)'\n', scanned, _end - scanned);
                    if (i >= 0)
                    {
                        int len = i - _start;
                        if (len > 0 && _buf[i - 1] == '\r') len--;
                        var line = Encoding.Latin1.GetString(_buf, _start, len);
                        _start = i + 1;
                        return line;
                    }
                    if (_end - _start > MaxHeaderBytes) throw new BadRequestException("header too large", 431);
                    int offset = scanned - _start;
                    if (!await FillAsync(ct).ConfigureAwait(false)) return null;
                    scanned = _start + offset;
                }
            }

            async Task<byte[]> ReadBytesAsync(int count, CancellationToken ct)
            {
                var data = new byte[count];
                int got = 0;
                while (got < count)
                {
                    if (_start == _end && !await FillAsync(ct).ConfigureAwait(false)) throw new EndOfStreamException();
                    int n = Math.Min(count - got, _end - _start);
                    Buffer.BlockCopy(_buf, _start, data, got, n);
                    _start += n;
                    got += n;
                }
                return data;
            }

            /// <summary>The next request, or null when the client closed the connection.</summary>
            public async Task<Request> ReadAsync(CancellationToken ct)
            {
                string line;
                do
                {
                    line = await ReadLineAsync(ct).ConfigureAwait(false);
                    if (line == null) return null;
                } while (line.Length == 0); // stray CRLFs between requests are allowed

                var parts = line.Split(' ');
                if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1.", StringComparison.Ordinal))
                    throw new BadRequestException("bad request line");
                var req = new Request { Method = parts[0], Target = parts[1], Version = parts[2] };

                int headerBytes = 0;
                while (true)
                {
                    var h = await ReadLineAsync(ct).ConfigureAwait(false);
                    if (h == null) throw new EndOfStreamException();
                    if (h.Length == 0) break;
                    headerBytes += h.Length;
                    if (headerBytes > MaxHeaderBytes) throw new BadRequestException("header too large", 431);
                    int c = h.IndexOf(':');
                    if (c <= 0) throw new BadRequestException("bad header");
                    req.Headers.Add(new KeyValuePair<string, string>(h.Substring(0, c).Trim(), h.Substring(c + 1).Trim()));
                }

                var te = req.Header("transfer-encoding");
                if (req.ExpectContinue && (te != null || req.Header("content-length") is string l && l != "0"))
                {
                    var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    await _stream.WriteAsync(cont, 0, cont.Length, ct).ConfigureAwait(false);
                }
                if (te != null && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var body = new MemoryStream();
                    while (true)
                    {
                        var sizeLine = await ReadLineAsync(ct).ConfigureAwait(false) ?? throw new EndOfStreamException();
                        int semi = sizeLine.IndexOf(';');
                        if (semi >= 0) sizeLine = sizeLine.Substring(0, semi);
                        if (!int.TryParse(sizeLine.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var size) || size < 0)
                            throw new BadRequestException("bad chunk size");
                        if (size == 0) break;
                        if (body.Length + size > MaxBodyBytes) throw new BadRequestException("body too large", 413);
                        var chunk = await ReadBytesAsync(size, ct).ConfigureAwait(false);
                        body.Write(chunk, 0, chunk.Length);
                        await ReadLineAsync(ct).ConfigureAwait(false); // CRLF after the chunk
                    }
                    string trailer;
                    do { trailer = await ReadLineAsync(ct).ConfigureAwait(false) ?? ""; } while (trailer.Length > 0);
                    req.Body = body.ToArray();
                }
                else if (req.Header("content-length") is string cl)
                {
                    if (!int.TryParse(cl, NumberStyles.None, CultureInfo.InvariantCulture, out var length))
                        throw new BadRequestException("bad content-length");
                    if (length > MaxBodyBytes) throw new BadRequestException("body too large", 413);
                    req.Body = await ReadBytesAsync(length, ct).ConfigureAwait(false);
                }
                return req;
            }
        }

        /// <summary>Form fields from a query string, an x-www-form-urlencoded body or a multipart body.</summary>
        static class Form
        {
            public static void ParseUrlEncoded(string s, Dictionary<string, string> into)
            {
                foreach (var pair in s.Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    var key = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                    var value = eq < 0 ? "" : Decode(pair.Substring(eq + 1));
                    into[key] = value;
                }
            }

            static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

            public static void ParseMultipart(byte[] body, string contentType, Dictionary<string, string> into)
            {
                string boundary = null;
                foreach (var part in contentType.Split(';'))
                {
                    var t = part.Trim();
                    if (t.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                        boundary = t.Substring(9).Trim('"');
                }
                if (string.IsNullOrEmpty(boundary)) return;
                // Latin-1 keeps one char per byte, so the text can be cut and turned back into bytes.
                var text = Encoding.Latin1.GetString(body);
                foreach (var section in text.Split("--" + boundary))
                {
                    int headEnd = section.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                    if (headEnd < 0) continue;
                    var head = section.Substring(0, headEnd);
                    var value = section.Substring(headEnd + 4);
                    if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
                    string name = null;
                    foreach (var headerLine in head.Split("\r\n"))
                    {
                        if (!headerLine.StartsWith("content-disposition", StringComparison.OrdinalIgnoreCase)) continue;
                        foreach (var param in headerLine.Split(';'))
                        {
                            var t = param.Trim();
                            if (t.StartsWith("name=", StringComparison.OrdinalIgnoreCase)) name = t.Substring(5).Trim('"');
                        }
                    }
                    if (name != null)
                        into[Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(name))] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
                }
            }
        }
    }
}
