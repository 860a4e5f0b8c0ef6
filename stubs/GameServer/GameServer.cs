// A stand-in for the game's server: answers the requests of App/Network/Api.cs from in-memory state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The game server stand-in. Answers POST forms and GET queries on "api/" by their "mode".
    /// Every reply is HTTP 200 with a JSON body and a Date header from <see cref="Clock"/>, and
    /// carries "status" and, but for maintenance, "user":{id,status}, which the client checks.
    /// The HTTP transport is in GameServer.Http.cs. All state is guarded by one lock.
    /// </summary>
    public sealed partial class GameServer : IDisposable
    {
        // Ticket kinds, as the client's getters select them.
        const int KindNormal = 1, KindGold = 2, KindGame = 3;
        const int GachaId = 1;

        readonly object _gate = new object();

        // ---- state ----
        readonly Dictionary<string, int> _idByUuid = new Dictionary<string, int>();
        readonly Dictionary<int, User> _users = new Dictionary<int, User>();
        readonly List<Prize> _prizes;
        readonly List<BonusItem> _bonusList;
        readonly List<string> _requests = new List<string>();
        readonly Queue<string> _forced = new Queue<string>();
        int _nextUserId = 1;
        int _nextTicketId = 1;
        int _nextCapsuleId = 1;
        Campaign _campaign;

        Func<DateTime> _clock = () => DateTime.UtcNow;
        string _maintenance;
        int _exchangeConsoleCount;
        int _latestAppVersion = 1;
        readonly Random _random = new Random();

        // ---- knobs ----

        /// <summary>Server time. Used for the Date header (taken as UTC unless its Kind is Local)
        /// and for login days (the calendar date of the value as given).</summary>
        public Func<DateTime> Clock { get { lock (_gate) return _clock; } set { lock (_gate) _clock = value ?? (() => DateTime.UtcNow); } }

        /// <summary>Non-null puts the server in maintenance: every request gets
        /// status "maintenance" with this message and changes nothing. Null ends it.</summary>
        public string MaintenanceMessage { get { lock (_gate) return _maintenance; } set { lock (_gate) _maintenance = value; } }

        /// <summary>exchange_console.count of get_campaign (the client compares platinum tickets with it).</summary>
        public int ExchangeConsoleCount { get { lock (_gate) return _exchangeConsoleCount; } set { lock (_gate) _exchangeConsoleCount = value; } }

        /// <summary>The newest app version. A lower app_version in get_version_checks gets action 2 (update).</summary>
        public int LatestAppVersion { get { lock (_gate) return _latestAppVersion; } set { lock (_gate) _latestAppVersion = value; } }

        /// <summary>Starts a campaign: get_campaign returns it and "game_console" can be drawn.</summary>
        public void SetCampaign(int id, string consoleName, string message, int consoleType)
        {
            lock (_gate) _campaign = new Campaign { Id = id, ConsoleName = consoleName, Message = message, ConsoleType = consoleType };
        }

        /// <summary>Sets a user's status: "active", "suspended" or "banned".</summary>
        public void SetUserStatus(int userId, string status)
        {
            if (status != "active" && status != "suspended" && status != "banned")
                throw new ArgumentException("status must be active, suspended or banned", nameof(status));
            lock (_gate) UserById(userId).Status = status;
        }

        /// <summary>Adds (or with negatives removes) tickets, as an operator would.</summary>
        public void AddTickets(int userId, int normal, int gold, int platinum)
        {
            lock (_gate)
            {
                var u = UserById(userId);
                u.Normal += normal; u.Gold += gold; u.Platinum += platinum;
            }
        }

        /// <summary>Makes the next draws give these prize codes, in order (when in stock).</summary>
        public void ForceNextDraws(params string[] codes)
        {
            lock (_gate)
            {
                foreach (var c in codes)
                {
                    if (!_prizes.Any(p => p.Code == c)) throw new ArgumentException("not a prize: " + c, nameof(codes));
                    _forced.Enqueue(c);
                }
            }
        }

        // ---- reads ----

        /// <summary>The id given to this uuid by post_login, or null.</summary>
        public int? FindUserId(string uuid) { lock (_gate) return uuid != null && _idByUuid.TryGetValue(uuid, out var id) ? id : (int?)null; }

        public (int Normal, int Gold, int Platinum) GetTickets(int userId)
        {
            lock (_gate) { var u = Known(userId); return (u.Normal, u.Gold, u.Platinum); }
        }

        public int GetMedals(int userId) { lock (_gate) return Known(userId).Medals; }

        /// <summary>Capsule ids of goods released by post_cancel_present, in order.</summary>
        public IReadOnlyList<int> GetCancelledCapsuleIds(int userId) { lock (_gate) return Known(userId).Cancelled.ToList(); }

        /// <summary>The "mode" of every api request received, in order ("" when missing).</summary>
        public IReadOnlyList<string> Requests { get { lock (_gate) return _requests.ToList(); } }

        // ---- model ----

        sealed class User
        {
            public int Id;
            public string Status = "active";
            public int TicketIdNormal, TicketIdGold, TicketIdGame;
            public int Normal, Gold, Platinum, Medals;
            public readonly List<Capsule> Capsules = new List<Capsule>();
            public readonly HashSet<string> Voices = new HashSet<string>();
            public readonly HashSet<DateTime> LoginDays = new HashSet<DateTime>();
            public readonly List<int> Cancelled = new List<int>();
        }

        sealed class Capsule { public int Id; public Prize Prize; public bool Cancelled; }

        sealed class Prize
        {
            public int Id; public string Code; public string Name; public int Weight;
            public int Stock = -1; // -1: no limit
            public bool IsMedal => Code.Contains("blank");
            public bool IsGoods => Code.Contains("goods");
            public bool IsVoice => Code.Contains("voiceimage");
            public bool IsConsole => Code.Contains("game_console");
        }

        sealed class BonusItem { public int Number; public string Name; public string Code; public int Quantity; }
        sealed class Campaign { public int Id; public string ConsoleName; public string Message; public int ConsoleType; }

        public GameServer(int port = 0)
        {
            _port = port;
            // Codes and names are those of the client's catalogue (Collection/PresentAssets.cs).
            int id = 0;
            Prize P(string code, string name, int weight, int stock = -1) => new Prize { Id = ++id, Code = code, Name = name, Weight = weight, Stock = stock };
            _prizes = new List<Prize>
            {
                P("blank", "メダル", 60),
                P("goods_0001", "激レア！なりきりウォッチ", 1, 1),
                P("goods_0002", "斧に敗れたマスク1", 3, 2),
                P("goods_0004", "いわゆる鉄球", 3, 3),
                P("goods_0005", "爆弾処理ロボット", 3, 0), // already given away
                P("goods_0006", "マクシム愛用タオル", 4, 5),
                P("voiceimage_0001", "ブランドショップの店員…", 3),
                P("voiceimage_0002", "ガソスタの女店員…", 3),
                P("voiceimage_0003", "巨乳のやつ…", 3),
                P("voiceimage_0004", "日曜高速道路の父さん…", 3),
                P("voiceimage_0005", "お笑いハマってる女…", 3),
                P("voiceimage_0006", "都心部で大声のやつ…", 3),
                P("game_console", "ゲーム機", 3), // only while a campaign runs
            };
            _bonusList = new List<BonusItem>
            {
                new BonusItem { Number = 1, Name = "ノーマルチケット", Code = "ticket_normal", Quantity = 5 },
                new BonusItem { Number = 2, Name = "メダル", Code = "blank", Quantity = 1 },
                new BonusItem { Number = 3, Name = "ゴールドチケット", Code = "ticket_gold", Quantity = 1 },
                new BonusItem { Number = 4, Name = "ノーマルチケット", Code = "ticket_normal", Quantity = 10 },
                new BonusItem { Number = 5, Name = "メダル", Code = "blank", Quantity = 3 },
                new BonusItem { Number = 6, Name = "ゴールドチケット", Code = "ticket_gold", Quantity = 2 },
                new BonusItem { Number = 7, Name = "ゴールドチケット", Code = "ticket_gold", Quantity = 3 },
            };
        }

        User NewUser(int id)
        {
            var u = new User { Id = id, TicketIdNormal = _nextTicketId++, TicketIdGold = _nextTicketId++, TicketIdGame = _nextTicketId++ };
            _users[id] = u;
            if (id >= _nextUserId) _nextUserId = id + 1;
            return u;
        }

        /// <summary>A user_id the server never gave (e.g. kept in a save across server restarts) is
        /// taken on as a new empty user, so the client, which never logs in again, can go on.</summary>
        User UserById(int id)
        {
            if (id <= 0) throw new ArgumentOutOfRangeException(nameof(id));
            return _users.TryGetValue(id, out var u) ? u : NewUser(id);
        }

        User Known(int id) => _users.TryGetValue(id, out var u) ? u : throw new KeyNotFoundException("no user " + id);

        IEnumerable<string> Owned(User u) =>
            u.Voices.Concat(u.Capsules.Where(c => c.Prize.IsGoods && !c.Cancelled).Select(c => c.Prize.Code)).Distinct();

        static DateTime WeekStart(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7));

        static int LoginCount(User u, DateTime today)
        {
            var monday = WeekStart(today);
            return u.LoginDays.Count(d => d >= monday && d <= today);
        }

        // ---- requests ----

        /// <summary>Answers one api request; returns the JSON body.</summary>
        string HandleApi(string method, Dictionary<string, string> p)
        {
            lock (_gate)
            {
                var mode = Get(p, "mode") ?? "";
                _requests.Add(mode);

                User user = null;
                var uid = Get(p, "user_id");
                if (!string.IsNullOrEmpty(uid))
                {
                    if (!int.TryParse(uid, NumberStyles.None, CultureInfo.InvariantCulture, out var id) || id <= 0)
                        return Error(null, "invalid user_id", "invalid_user_id");
                    user = UserById(id);
                }
                else if (mode == "post_login" && Get(p, "uuid") is string uuid && _idByUuid.TryGetValue(uuid, out var known))
                {
                    user = _users[known];
                }

                if (_maintenance != null)
                {
                    // The documented maintenance reply: status and message, no user.
                    var m = new JsonObject { ["status"] = "maintenance", ["maintenance_info"] = new JsonObject { ["message"] = _maintenance } };
                    return m.ToJsonString(JsonOptions);
                }
                if (user != null && user.Status != "active")
                    return Error(user, "user is " + user.Status, "user_" + user.Status);

                bool isPost = mode.StartsWith("post_", StringComparison.Ordinal);
                bool isGet = mode.StartsWith("get_", StringComparison.Ordinal);
                if ((isPost && method != "POST") || (isGet && method != "GET"))
                    return Error(user, $"mode {mode} needs {(isPost ? "POST" : "GET")}", "bad_method");

                switch (mode)
                {
                    case "post_login": return Login(p);
                    case "post_tickets": return Tickets(user, p);
                    case "post_fetch_capsules": return FetchCapsules(user, p);
                    case "get_number_of_medals": return Medals(user);
                    case "get_presents": return Presents(user, p);
                    case "post_cancel_present": return CancelPresent(user, p);
                    case "post_loginbonus_count": return LoginBonusCount(user);
                    case "get_loginbonus_lists": return LoginBonusLists(user);
                    case "get_version_checks": return VersionChecks(user, p);
                    case "get_campaign": return CampaignReply(user);
                    default: return Error(user, "unknown mode: " + mode, "unknown_mode");
                }
            }
        }

        string Login(Dictionary<string, string> p)
        {
            var uuid = Get(p, "uuid");
            if (string.IsNullOrEmpty(uuid)) return Error(null, "uuid required", "no_uuid");
            if (!_idByUuid.TryGetValue(uuid, out var id))
            {
                id = NewUser(_nextUserId).Id;
                _idByUuid[uuid] = id;
            }
            return Ok(_users[id]);
        }

        string Tickets(User u, Dictionary<string, string> p)
        {
            if (u == null) return NoUser();
            if (!TryInt(p, "updates[normal]", 0, out var normal) || !TryInt(p, "updates[gold]", 0, out var gold))
                return Error(u, "updates must be integers", "bad_updates");
            if (u.Normal + (long)normal < 0 || u.Gold + (long)gold < 0)
                return Error(u, "not enough tickets", "tickets_short");
            u.Normal += normal;
            u.Gold += gold;
            var r = Reply(u, "ok");
            r["tickets"] = TicketsJson(u);
            return r.ToJsonString(JsonOptions);
        }

        string FetchCapsules(User u, Dictionary<string, string> p)
        {
            if (u == null) return NoUser();
            if (!CheckGacha(p)) return Error(u, "unknown gacha_id", "bad_gacha_id");
            if (!TryInt(p, "times", null, out var times) || times < 1 || times > 10)
                return Error(u, "times must be 1 to 10", "bad_times");
            if (u.Gold < times)
                return Error(u, "not enough gold tickets", "tickets_short");

            u.Gold -= times;
            var capsules = new JsonArray();
            for (int i = 0; i < times; i++)
            {
                var prize = Draw();
                var c = new Capsule { Id = _nextCapsuleId++, Prize = prize };
                u.Capsules.Add(c);
                if (prize.Stock > 0) prize.Stock--;
                if (prize.IsMedal) u.Medals++;
                else if (prize.IsConsole) u.Platinum++;
                else if (prize.IsVoice) u.Voices.Add(prize.Code);
                var name = prize.IsConsole && _campaign != null && !string.IsNullOrEmpty(_campaign.ConsoleName) ? _campaign.ConsoleName : prize.Name;
                capsules.Add(new JsonObject { ["id"] = c.Id, ["code"] = prize.Code, ["name"] = name });
            }
            var r = Reply(u, "ok");
            r["capsules"] = capsules;
            r["tickets"] = TicketsJson(u);
            return r.ToJsonString(JsonOptions);
        }

        Prize Draw()
        {
            bool Available(Prize x) => x.Stock != 0 && (!x.IsConsole || _campaign != null);
            while (_forced.Count > 0)
            {
                var code = _forced.Dequeue();
                var forced = _prizes.First(x => x.Code == code);
                if (forced.Stock != 0) return forced;
            }
            var pool = _prizes.Where(Available).ToList();
            int total = pool.Sum(x => x.Weight);
            int roll = _random.Next(total);
            foreach (var x in pool)
            {
                if (roll < x.Weight) return x;
                roll -= x.Weight;
            }
            return pool[pool.Count - 1];
        }

        string Medals(User u)
        {
            if (u == null) return NoUser();
            var r = Reply(u, "ok");
            r["medals"] = new JsonObject { ["user_id"] = u.Id, ["number"] = u.Medals };
            return r.ToJsonString(JsonOptions);
        }

        string Presents(User u, Dictionary<string, string> p)
        {
            if (u == null) return NoUser();
            if (!CheckGacha(p)) return Error(u, "unknown gacha_id", "bad_gacha_id");
            var owned = new HashSet<string>(Owned(u));
            var list = new JsonArray();
            int sort = 0;
            foreach (var x in _prizes.Where(x => x.IsGoods || x.IsVoice))
            {
                list.Add(new JsonObject
                {
                    ["id"] = x.Id, ["code"] = x.Code, ["name"] = x.Name, ["sort"] = ++sort,
                    ["got_it"] = owned.Contains(x.Code), ["empty"] = x.Stock == 0,
                });
            }
            var r = Reply(u, "ok");
            r["presents"] = list;
            return r.ToJsonString(JsonOptions);
        }

        /// <summary>Goods not claimed in time go back to stock. Other capsules (voice images, which
        /// the client also cancels) are answered "ok" and kept; a repeated cancel changes nothing.</summary>
        string CancelPresent(User u, Dictionary<string, string> p)
        {
            if (u == null) return NoUser();
            if (!CheckGacha(p)) return Error(u, "unknown gacha_id", "bad_gacha_id");
            if (!TryInt(p, "capsule_id", null, out var cid)) return Error(u, "capsule_id required", "bad_capsule_id");
            var c = u.Capsules.FirstOrDefault(x => x.Id == cid);
            if (c == null) return Error(u, "no such capsule", "no_capsule");
            if (c.Prize.IsGoods && !c.Cancelled)
            {
                c.Cancelled = true;
                if (c.Prize.Stock >= 0) c.Prize.Stock++;
                u.Cancelled.Add(c.Id);
            }
            return Ok(u);
        }

        string LoginBonusCount(User u)
        {
            if (u == null) return NoUser();
            var today = _clock().Date;
            bool first = u.LoginDays.Add(today);
            int cnt = LoginCount(u, today);
            if (first)
            {
                var item = _bonusList.FirstOrDefault(x => x.Number == cnt);
                if (item != null) Credit(u, item.Code, item.Quantity);
            }
            var r = Reply(u, "ok");
            r["login_counts"] = new JsonObject { ["cnt"] = cnt };
            return r.ToJsonString(JsonOptions);
        }

        static void Credit(User u, string code, int quantity)
        {
            if (code.Contains("blank")) u.Medals += quantity;
            else if (code.Contains("voiceimage")) u.Voices.Add(code);
            else if (code.Contains("game_console")) u.Platinum += quantity;
            else if (code.Contains("gold")) u.Gold += quantity;
            else if (code.Contains("normal")) u.Normal += quantity;
        }

        string LoginBonusLists(User u)
        {
            var list = new JsonArray();
            foreach (var x in _bonusList)
                list.Add(new JsonObject { ["id"] = x.Number, ["name"] = x.Name, ["code"] = x.Code, ["quantity"] = x.Quantity, ["number"] = x.Number });
            var r = Reply(u, "ok");
            r["present_lists"] = list;
            return r.ToJsonString(JsonOptions);
        }

        string VersionChecks(User u, Dictionary<string, string> p)
        {
            if (!TryInt(p, "app_version", null, out var version) || version < 0)
                return Error(u, "app_version required", "bad_app_version");
            int action = 0;
            string message = "";
            if (version < _latestAppVersion)
            {
                action = 2;
                message = "新しいバージョンがあります。アップデートしてください。";
            }
            // urls is a JSON text inside a string; the client parses it again.
            var urls = new JsonObject { ["android"] = BaseUrl + "store/android", ["ios"] = BaseUrl + "store/ios" }.ToJsonString(JsonOptions);
            var r = Reply(u, "ok");
            r["results"] = new JsonObject
            {
                // Alert kind: 0 forced (an update is needed), 1 optional.
                ["versions"] = action == 2 ? 0 : 1,
                ["actions"] = action,
                ["urls"] = urls,
                ["messages"] = message,
            };
            return r.ToJsonString(JsonOptions);
        }

        string CampaignReply(User u)
        {
            var r = Reply(u, "ok");
            r["campaign"] = _campaign == null ? null : new JsonObject
            {
                ["campaign_id"] = _campaign.Id,
                ["console_type"] = _campaign.ConsoleType,
                ["message"] = _campaign.Message,
                ["console_name"] = _campaign.ConsoleName,
            };
            r["exchange_console"] = new JsonObject { ["count"] = _exchangeConsoleCount };
            return r.ToJsonString(JsonOptions);
        }

        // ---- reply helpers ----

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        static JsonObject Reply(User u, string status) => new JsonObject
        {
            ["status"] = status,
            // Requests without a user_id (lists, version, campaign) get user 0, active.
            ["user"] = new JsonObject { ["id"] = u?.Id ?? 0, ["status"] = u?.Status ?? "active" },
        };

        static string Ok(User u) => Reply(u, "ok").ToJsonString(JsonOptions);

        static string Error(User u, string message, string code)
        {
            var r = Reply(u, "error");
            r["error_info"] = new JsonObject { ["message"] = message, ["code"] = code };
            return r.ToJsonString(JsonOptions);
        }

        static string NoUser() => Error(null, "user_id required", "no_user_id");

        static JsonArray TicketsJson(User u) => new JsonArray
        {
            new JsonObject { ["id"] = u.TicketIdNormal, ["kind"] = KindNormal, ["count"] = u.Normal },
            new JsonObject { ["id"] = u.TicketIdGold, ["kind"] = KindGold, ["count"] = u.Gold },
            new JsonObject { ["id"] = u.TicketIdGame, ["kind"] = KindGame, ["count"] = u.Platinum },
        };

        static string Get(Dictionary<string, string> p, string key) => p.TryGetValue(key, out var v) ? v : null;

        /// <summary>A missing or empty field gives <paramref name="missing"/>, or fails when that is
        /// null; anything that is not an integer fails.</summary>
        static bool TryInt(Dictionary<string, string> p, string key, int? missing, out int value)
        {
            var s = Get(p, key);
            if (string.IsNullOrEmpty(s)) { value = missing ?? 0; return missing.HasValue; }
            return int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }

        static bool CheckGacha(Dictionary<string, string> p)
        {
            var s = Get(p, "gacha_id");
            return string.IsNullOrEmpty(s) || s == GachaId.ToString(CultureInfo.InvariantCulture);
        }
    }
}
