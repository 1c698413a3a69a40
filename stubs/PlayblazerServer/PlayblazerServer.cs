// Stands in for the Playblazer game server: HTTP on 127.0.0.1 answering the client's API paths from profiles, sessions, scores, friends, gifts and notifications kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Every reply starts with "status": "ok", or is {"status": "error", "error": {code, code_str,
/// message}} with HTTP 200. Friends are the other players known by a Facebook id. Districts are
/// "District 1".."District 12", handed out in turn. Leagues run a week from Monday 00:00 UTC.
/// </summary>
public class PlayblazerServer
{
    const int MAX_ACTIVE_SESSIONS = 10;
    static readonly string[] IdentityKeys = { "first_name", "last_name", "deviceid", "fbid", "picture_url", "district" };
    static readonly string[] BoardKinds = { "level", "rp", "wins", "played", "score", "district", "ratio",
        "personal-best-incr", "personal-best-decr", "distance-incr", "distance-decr" };
    static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    static readonly DateTime FirstMonday = new DateTime(1970, 1, 5, 0, 0, 0, DateTimeKind.Utc);
    static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    class Profile
    {
        public string Mode, Id, LoginStatus = "offline";
        public Dictionary<string, string> Attribs = new Dictionary<string, string>();
        public int Level = 1, Played, Wins, Losses;
        public double Xp, Hp, Rp, LevelCompletion, Best, Distance, Currency;
        public List<JsonObject> Inbox = new List<JsonObject>();
        public string Attr(string key) => Attribs.TryGetValue(key, out string v) ? v : null;
    }

    class Round { public double Score; public Dictionary<string, string> Custom; public DateTime Time; }

    class Session
    {
        public string Id;
        public Profile[] Users = new Profile[2];
        public Round[] Rounds = new Round[2];
        public bool[] Hidden = new bool[2];
        public DateTime Start, End;
        public bool Completed;
        public int Bet;
        public int Side(Profile p) => Users[0] == p ? 0 : Users[1] == p ? 1 : -1;
    }

    class Gift { public string Id, Value; public Profile From, To; public DateTime Created, Expiry; public bool Answered; }

    class ApiError : Exception
    {
        public int Code; public string CodeStr;
        public ApiError(int code, string codeStr, string message) : base(message) { Code = code; CodeStr = codeStr; }
    }

    class Req
    {
        public Dictionary<string, string> PathArgs = new Dictionary<string, string>();
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public string this[string key] => Fields.TryGetValue(key, out string v) ? v : null;
    }

    readonly Dictionary<string, Profile> _profiles = new Dictionary<string, Profile>();
    readonly List<Session> _sessions = new List<Session>();
    readonly List<Gift> _gifts = new List<Gift>();
    readonly List<(string Route, Func<Req, JsonObject> Handle)> _routes;
    readonly Random _random = new Random();
    int _nextId;
    HttpListener _listener;

    public static void Main()
    {
        int port = int.TryParse(Environment.GetEnvironmentVariable("PLAYBLAZER_PORT"), out int p) ? p : 5087;
        PlayblazerServer server = new PlayblazerServer();
        server.Start(port);
        Console.WriteLine("Playblazer stand-in listening on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public PlayblazerServer()
    {
        _routes = new List<(string, Func<Req, JsonObject>)>
        {
            ("POST profile/details", ListProfiles),
            ("POST profile/{mode}/{id}/new", CreateProfile),
            ("GET profile/{mode}/{id}", q => GetProfile(User(q))),
            ("POST profile/{mode}/{id}", UpdateProfile),
            ("POST profile/{mode}/{id}/login", q => { User(q).LoginStatus = "online"; return Ok(); }),
            ("POST profile/{mode}/{id}/logout", q => { User(q).LoginStatus = "offline"; return Ok(); }),
            ("POST profile/{mode}/{id}/migrate", Migrate),
            ("POST social/graph/{mode}/{id}/token", q => { User(q); Need(q, "token"); return Ok(); }),
            ("POST social/graph/{mode}/{id}", FriendList),
            ("POST social/publish/{mode}/{id}/post", q => { User(q); return Ok(); }),
            ("POST notifications/{mode}/{id}", Notifications),
            ("POST notifications/{mode}/{id}/post", q => { User(q).Inbox.Add(new JsonObject { ["msg"] = Need(q, "msg") }); return Ok(); }),
            // nothing is ever pushed, so the device is not kept
            ("POST notifications/push/{mode}/{id}/register", q => { User(q); Need(q, "device_id"); return Ok(); }),
            ("POST notifications/push/{mode}/{id}/unregister", q => { User(q); return Ok(); }),
            ("POST lobby/{mode}/{id}/random", RandomProfiles),
            ("POST session/challenge/{mode}/{id}/check", CheckChallenge),
            ("POST session/challenge/{mode}/{id}/new", NewChallenge),
            ("POST session/challenge/{sess}/{mode}/{id}/reply", ChallengeReply),
            ("POST session/{sess}/{mode}/{id}/delete", q => { DeleteSession(User(q), q.PathArgs["sess"]); return Ok(); }),
            ("POST session/{mode}/{id}/bulk_delete", BulkDelete),
            ("POST leaderboards", GlobalLeaderboard),
            ("POST leaderboards/user/{mode}/{id}", UserLeaderboard),
            ("GET scores/profile/{mode}/{id}", q => With(Ok(), "profile_scores", Scores(User(q)))),
            ("POST scores/profile/{mode}/{id}/set", SetScores),
            ("GET timer/current_time", q => With(With(Ok(), "timestamp", Stamp(DateTime.UtcNow)), "time_str", TimeStr(DateTime.UtcNow))),
            ("GET leagues/current/time_remaining", LeagueTime),
            ("GET leagues/last/results/{mode}/{id}", WeeklyResults),
            ("GET wallet/{mode}/{id}", q => With(Ok(), "wallet", new JsonObject { ["currency"] = User(q).Currency })),
            ("POST wallet/{mode}/{id}/credit", q => ChangeWallet(q, 1)),
            ("POST wallet/{mode}/{id}/debit", q => ChangeWallet(q, -1)),
            ("POST gifts/{mode}/{id}/request/new", SendGiftRequest),
            ("POST gifts/{mode}/{id}/list", GiftRequestList),
            ("POST gifts/{mode}/{id}/request/reply", ReplyGiftRequest),
        };
    }

    public void Start(int port)
    {
        _listener = new HttpListener();
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        _listener.Start();
        new Thread(Loop) { IsBackground = true, Name = "PlayblazerServer" }.Start();
    }

    void Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.GetContext(); }
            catch (Exception) { return; } // listener stopped
            try { Serve(ctx); }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); }
                catch (Exception) { } // the reply was already under way
            }
        }
    }

    // ------------------------------------------------------------------ HTTP

    void Serve(HttpListenerContext ctx)
    {
        HttpListenerRequest http = ctx.Request;
        Req q = new Req();
        string path = http.RawUrl;
        int query = path.IndexOf('?');
        if (query >= 0)
        {
            ReadUrlEncoded(path.Substring(query + 1), q.Fields);
            path = path.Substring(0, query);
        }
        if (http.HasEntityBody)
        {
            string body = new StreamReader(http.InputStream, Encoding.UTF8).ReadToEnd();
            string type = http.ContentType ?? "";
            if (type.StartsWith("multipart/form-data")) ReadMultipart(body, type, q.Fields);
            else ReadUrlEncoded(body, q.Fields);
        }
        // The first path segment is the app id.
        string[] segments = path.Trim('/').Split('/').Skip(1).Select(WebUtility.UrlDecode).ToArray();

        int httpStatus = 200;
        JsonObject reply;
        try
        {
            Func<Req, JsonObject> handle = FindRoute(http.HttpMethod, segments, q.PathArgs);
            if (handle == null)
            {
                httpStatus = 404;
                throw new ApiError(-10000, "UNKNOWN_API", "No such API: " + http.HttpMethod + " " + path);
            }
            if (string.IsNullOrEmpty(q["secret_key"])) throw new ApiError(-10003, "AUTH_FAILED", "secret_key missing");
            reply = handle(q);
        }
        catch (ApiError e)
        {
            reply = new JsonObject
            {
                ["status"] = "error",
                ["error"] = new JsonObject { ["code"] = e.Code, ["code_str"] = e.CodeStr, ["message"] = e.Message },
            };
        }
        byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOptions));
        ctx.Response.StatusCode = httpStatus;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }

    static void ReadUrlEncoded(string text, Dictionary<string, string> into)
    {
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
            into[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
        }
    }

    static void ReadMultipart(string body, string contentType, Dictionary<string, string> into)
    {
        string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
        foreach (string part in body.Split(boundary))
        {
            int head = part.IndexOf("\r\n\r\n");
            int name = part.IndexOf("name=\"");
            if (head < 0 || name < 0 || name > head) continue;
            string key = part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6);
            string value = part.Substring(head + 4);
            into[key] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
        }
    }

    Func<Req, JsonObject> FindRoute(string method, string[] segments, Dictionary<string, string> args)
    {
        foreach ((string route, Func<Req, JsonObject> handle) in _routes)
        {
            string[] parts = route.Split(' ', '/');
            if (parts[0] != method || parts.Length - 1 != segments.Length) continue;
            args.Clear();
            bool match = true;
            for (int i = 0; i < segments.Length && match; i++)
            {
                string part = parts[i + 1];
                if (part.StartsWith("{")) args[part.Trim('{', '}')] = segments[i];
                else match = part == segments[i];
            }
            if (match) return handle;
        }
        return null;
    }

    // ------------------------------------------------------------------ helpers

    static JsonObject Ok() => new JsonObject { ["status"] = "ok" };

    static JsonObject With(JsonObject o, string key, JsonNode value) { o[key] = value; return o; }

    static void Put(JsonObject o, string key, string value) { if (value != null) o[key] = value; }

    static string Need(Req q, string key) =>
        string.IsNullOrEmpty(q[key]) ? throw new ApiError(-10002, "INVALID_PARAMS", key + " missing") : q[key];

    static double Num(string s) => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;

    static int Int(string s, int fallback) => int.TryParse(s, out int i) ? i : fallback;

    static long Stamp(DateTime t) => (long)(t - Epoch).TotalSeconds;

    static string TimeStr(DateTime t) => t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    static double Ratio(Profile p) => p.Played > 0 ? (double)p.Wins / p.Played : 0;

    string NewId(string prefix) => prefix + "-" + (++_nextId);

    Profile Find(string mode, string id) => _profiles.TryGetValue(mode + "/" + id, out Profile p) ? p : null;

    Profile User(Req q) => Find(q.PathArgs["mode"], q.PathArgs["id"])
        ?? throw new ApiError(-10001, "PROFILE_NOT_FOUND", "No profile " + q.PathArgs["mode"] + "/" + q.PathArgs["id"]);

    IEnumerable<Profile> FriendsOf(Profile p) =>
        p.Attr("fbid") == null ? Enumerable.Empty<Profile>() : _profiles.Values.Where(o => o != p && o.Attr("fbid") != null);

    List<Session> OpenSessions(Profile p) => _sessions.Where(s => !s.Completed && s.Side(p) >= 0).ToList();

    static Dictionary<string, string> Prefixed(Req q, string prefix) =>
        q.Fields.Where(kv => kv.Key.StartsWith(prefix)).ToDictionary(kv => kv.Key.Substring(prefix.Length), kv => kv.Value);

    static JsonObject Attribs(Profile p, bool all)
    {
        JsonObject o = new JsonObject();
        foreach (KeyValuePair<string, string> kv in p.Attribs)
            if (all || IdentityKeys.Contains(kv.Key)) o[kv.Key] = kv.Value;
        return o;
    }

    static JsonObject Scores(Profile p) => new JsonObject
    {
        ["level"] = p.Level, ["played"] = p.Played, ["wins"] = p.Wins, ["losses"] = p.Losses,
        ["xp"] = p.Xp, ["hp"] = p.Hp, ["rp"] = p.Rp, ["level_completion"] = p.LevelCompletion,
    };

    /// <summary>A player as one flat object: id, mode, names, picture, district and scores.</summary>
    static JsonObject Flat(Profile p)
    {
        JsonObject o = new JsonObject { ["id"] = p.Id, ["mode"] = p.Mode };
        foreach (string key in IdentityKeys) if (key != "fbid") Put(o, key, p.Attr(key));
        o["profile_scores"] = Scores(p);
        return o;
    }

    static JsonObject Row(Profile p, int rank) => new JsonObject
    {
        ["rank"] = rank, ["level"] = p.Level, ["wins"] = p.Wins, ["played"] = p.Played,
        ["rp"] = p.Rp, ["ratio"] = Ratio(p), ["best"] = p.Best, ["distance"] = p.Distance,
    };

    static JsonObject Custom(Dictionary<string, string> custom)
    {
        JsonObject o = new JsonObject();
        foreach (KeyValuePair<string, string> kv in custom) o[kv.Key] = kv.Value;
        return o;
    }

    static JsonObject Event(string type, JsonObject ev) =>
        new JsonObject { ["msg"] = type, ["event"] = new JsonObject { ["type"] = type, ["event"] = ev } };

    static JsonObject Expiry(DateTime t) => new JsonObject { ["timestamp"] = Stamp(t), ["time_str"] = TimeStr(t) };

    // ------------------------------------------------------------------ profiles

    JsonObject CreateProfile(Req q)
    {
        string mode = q.PathArgs["mode"], id = q.PathArgs["id"];
        if (string.IsNullOrEmpty(mode) || string.IsNullOrEmpty(id)) throw new ApiError(-10002, "INVALID_PARAMS", "mode and id needed");
        if (Find(mode, id) != null) throw new ApiError(-10004, "PROFILE_EXISTS", "Profile already exists");
        Profile p = new Profile { Mode = mode, Id = id };
        p.Attribs[mode == "fb" ? "fbid" : "deviceid"] = id;
        p.Attribs["district"] = "District " + (_profiles.Count % 12 + 1);
        foreach (KeyValuePair<string, string> kv in Prefixed(q, "attrib:")) p.Attribs[kv.Key] = kv.Value;
        _profiles[mode + "/" + id] = p;
        return Ok();
    }

    JsonObject GetProfile(Profile p)
    {
        JsonObject o = Ok();
        o["attribs"] = Attribs(p, true);
        o["profile_scores"] = Scores(p);
        o["wallet"] = new JsonObject { ["currency"] = p.Currency };
        o["login_status"] = p.LoginStatus;
        JsonArray sessions = new JsonArray();
        foreach (Session s in OpenSessions(p)) sessions.Add(SessionJson(s));
        o["active_sessions"] = sessions;
        return o;
    }

    JsonObject SessionJson(Session s)
    {
        JsonObject o = new JsonObject
        {
            ["sess_id"] = s.Id, ["start_time"] = TimeStr(s.Start), ["start_time_timestamp"] = Stamp(s.Start),
        };
        JsonArray users = new JsonArray(), sessionScores = new JsonArray(), rounds = new JsonArray();
        for (int i = 0; i < 2; i++)
        {
            Profile u = s.Users[i];
            JsonObject user = new JsonObject
            {
                ["attribs"] = Attribs(u, false), ["profile_scores"] = Scores(u),
                ["state"] = s.Rounds[i] != null ? "played" : "pending",
            };
            Put(user, "picture_url", u.Attr("picture_url"));
            users.Add(user);
            if (s.Rounds[i] == null) continue;
            sessionScores.Add(new JsonObject { ["score"] = s.Rounds[i].Score, ["user"] = Attribs(u, false) });
            rounds.Add(RoundJson(s, i));
        }
        o["users"] = users;
        o["session_scores"] = sessionScores;
        o["round_scores"] = rounds;
        return o;
    }

    JsonObject RoundJson(Session s, int side)
    {
        Round r = s.Rounds[side];
        JsonObject o = new JsonObject
        {
            ["score"] = r.Score, ["start_time"] = TimeStr(r.Time),
            ["extra"] = new JsonObject { ["custom"] = Custom(r.Custom) },
            ["user"] = new JsonObject { ["attribs"] = Attribs(s.Users[side], false) },
        };
        if (s.Bet > 0) o["bet"] = new JsonObject { ["amount"] = s.Bet };
        return o;
    }

    JsonObject UpdateProfile(Req q)
    {
        Profile p = User(q);
        foreach (KeyValuePair<string, string> kv in Prefixed(q, "attrib:")) p.Attribs[kv.Key] = kv.Value;
        return With(Ok(), "attribs", Attribs(p, true));
    }

    JsonObject ListProfiles(Req q)
    {
        JsonArray profiles = new JsonArray();
        foreach (JsonNode user in JsonNode.Parse(Need(q, "users")).AsArray())
        {
            Profile p = Find((string)user["mode"], (string)user["id"]);
            if (p == null) continue;
            profiles.Add(new JsonObject
            {
                ["attribs"] = Attribs(p, true), ["profile_scores"] = Scores(p),
                ["wallet"] = new JsonObject { ["currency"] = p.Currency }, ["login_status"] = p.LoginStatus,
            });
        }
        return With(Ok(), "profiles", profiles);
    }

    /// <summary>The profile, with its sessions and gifts, moves to the new mode and id.</summary>
    JsonObject Migrate(Req q)
    {
        Profile p = User(q);
        string mode = Need(q, "to:mode"), id = Need(q, "to:id");
        if (Find(mode, id) != null) throw new ApiError(-10006, "MIGRATE_TARGET_EXISTS", "Target profile already exists");
        _profiles.Remove(p.Mode + "/" + p.Id);
        p.Mode = mode;
        p.Id = id;
        p.Attribs[mode == "fb" ? "fbid" : "deviceid"] = id;
        _profiles[mode + "/" + id] = p;
        return Ok();
    }

    JsonObject SetScores(Req q)
    {
        Profile p = User(q);
        int prevLevel = p.Level;
        double prevHp = p.Hp;
        if (q["level"] != null) p.Level = Int(q["level"], p.Level);
        if (q["played"] != null) p.Played = Int(q["played"], p.Played);
        if (q["wins"] != null) p.Wins = Int(q["wins"], p.Wins);
        if (q["losses"] != null) p.Losses = Int(q["losses"], p.Losses);
        if (q["xp"] != null) p.Xp = Num(q["xp"]);
        if (q["hp"] != null) p.Hp = Num(q["hp"]);
        if (q["rp"] != null) p.Rp = Num(q["rp"]);
        if (q["level_completion"] != null) p.LevelCompletion = Num(q["level_completion"]);
        if (p.Level != prevLevel)
        {
            p.Inbox.Add(Event("level_changed", new JsonObject
            {
                ["profile_scores"] = Scores(p), ["timestamp"] = Stamp(DateTime.UtcNow),
                ["new_hp"] = p.Hp, ["prev_hp"] = prevHp, ["hp_difference"] = p.Hp - prevHp,
                ["new_level"] = p.Level, ["prev_level"] = prevLevel, ["level_difference"] = p.Level - prevLevel,
            }));
        }
        return With(Ok(), "profile_scores", Scores(p));
    }

    JsonObject ChangeWallet(Req q, int sign)
    {
        Profile p = User(q);
        double amount = Num(Need(q, "amount"));
        if (sign < 0 && amount > p.Currency) throw new ApiError(-60001, "INSUFFICIENT_FUNDS", "Not enough currency");
        p.Currency += sign * amount;
        return With(Ok(), "updated_wallet", new JsonObject { ["currency"] = p.Currency });
    }

    // ------------------------------------------------------------------ social

    JsonObject FriendList(Req q)
    {
        JsonArray friends = new JsonArray();
        foreach (Profile f in FriendsOf(User(q)).Skip(Int(q["start"], 0)).Take(Int(q["limit"], int.MaxValue)))
        {
            JsonObject o = new JsonObject { ["id"] = f.Attr("fbid"), ["status"] = "registered" };
            Put(o, "first_name", f.Attr("first_name"));
            Put(o, "last_name", f.Attr("last_name"));
            Put(o, "deviceid", f.Attr("deviceid"));
            Put(o, "district", f.Attr("district"));
            if (f.Attr("picture_url") != null)
                o["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = f.Attr("picture_url"), ["is_silhouette"] = false } };
            friends.Add(o);
        }
        return With(Ok(), "friends", friends);
    }

    /// <summary>Hands out the waiting notifications (oldest first) and forgets them.</summary>
    JsonObject Notifications(Req q)
    {
        Profile p = User(q);
        List<JsonObject> msgs = p.Inbox.Take(Int(q["limit"], int.MaxValue)).ToList();
        p.Inbox.RemoveRange(0, msgs.Count);
        return With(Ok(), "notifications", new JsonObject { ["count"] = msgs.Count, ["msgs"] = new JsonArray(msgs.ToArray()) });
    }

    // ------------------------------------------------------------------ matches

    /// <summary>Other players whose "compare" figure lies within delta of the caller's, else within delta + epsilon.</summary>
    JsonObject RandomProfiles(Req q)
    {
        Profile me = User(q);
        string compare = q["compare"] ?? "level";
        int delta = Int(q["delta"], 0), epsilon = Int(q["epsilon"], 0);
        List<Profile> friends = FriendsOf(me).ToList();
        List<Profile> others = _profiles.Values.Where(o => o != me && !(q["exclude_friends"] == "1" && friends.Contains(o))).ToList();
        List<Profile> near = others.Where(o => Math.Abs(Metric(o, compare) - Metric(me, compare)) <= delta).ToList();
        if (near.Count == 0) near = others.Where(o => Math.Abs(Metric(o, compare) - Metric(me, compare)) <= delta + epsilon).ToList();
        JsonArray data = new JsonArray();
        foreach (Profile o in near.OrderBy(x => _random.Next()).Take(Int(q["limit"], 1)))
        {
            JsonObject row = Flat(o);
            row["status"] = o.LoginStatus;
            data.Add(row);
        }
        return With(Ok(), "random", new JsonObject { ["data"] = data });
    }

    Profile Opponent(Req q, Profile me)
    {
        Profile oppn = Find(Need(q, "oppn:mode"), Need(q, "oppn:id"))
            ?? throw new ApiError(-10001, "PROFILE_NOT_FOUND", "No such opponent");
        if (oppn == me) throw new ApiError(-10002, "INVALID_PARAMS", "Cannot challenge yourself");
        return oppn;
    }

    void CheckGameLimits(Profile me, Profile oppn)
    {
        if (OpenSessions(me).Count >= MAX_ACTIVE_SESSIONS) throw new ApiError(-40005, "MAX_GAMES", "You have the most games allowed");
        if (OpenSessions(oppn).Count >= MAX_ACTIVE_SESSIONS) throw new ApiError(-40006, "OPPN_MAX_GAMES", "Opponent has the most games allowed");
    }

    Session Between(Profile a, Profile b) => OpenSessions(a).FirstOrDefault(s => s.Side(b) >= 0);

    /// <summary>A session already open with the opponent is named, with its rounds, and no new one may start.</summary>
    JsonObject CheckChallenge(Req q)
    {
        Profile me = User(q);
        Profile oppn = Opponent(q, me);
        Session open = Between(me, oppn);
        if (open == null) CheckGameLimits(me, oppn);
        JsonObject o = Ok();
        o["can_challenge"] = open == null;
        JsonArray rounds = new JsonArray();
        if (open != null)
        {
            o["sess_id"] = open.Id;
            for (int i = 0; i < 2; i++) if (open.Rounds[i] != null) rounds.Add(RoundJson(open, i));
        }
        o["round_scores"] = rounds;
        return o;
    }

    Round PlayRound(Req q, Profile p)
    {
        Round r = new Round { Score = Num(Need(q, "score")), Custom = Prefixed(q, "custom:"), Time = DateTime.UtcNow };
        p.Best = Math.Max(p.Best, r.Score);
        if (r.Custom.TryGetValue("distance", out string distance)) p.Distance = Math.Max(p.Distance, Num(distance));
        return r;
    }

    /// <summary>Opens a session with the caller's round; the opponent is told of it.</summary>
    JsonObject NewChallenge(Req q)
    {
        Profile me = User(q);
        Profile oppn = Opponent(q, me);
        if (Between(me, oppn) != null) throw new ApiError(-40004, "SESSION_EXISTS", "A session with this player is open");
        CheckGameLimits(me, oppn);
        Session s = new Session { Id = NewId("sess"), Start = DateTime.UtcNow };
        s.Users[0] = me;
        s.Users[1] = oppn;
        s.Rounds[0] = PlayRound(q, me);
        if (q["bet"] == "1") s.Bet = Int(q["bet_amount"], 0);
        _sessions.Add(s);

        if (q["send_notification"] != null)
        {
            JsonObject custom = new JsonObject
            {
                ["sessid"] = s.Id, ["from"] = Flat(me),
                ["states"] = new JsonObject { ["you"] = "pending", ["oppn"] = "played" },
                ["sess_scores"] = new JsonObject { ["you"] = 0, ["oppn"] = 0 },
                ["time_str"] = TimeStr(s.Start), ["timestamp"] = Stamp(s.Start), ["score"] = s.Rounds[0].Score,
            };
            if (s.Bet > 0) custom["bet"] = new JsonObject { ["amount"] = s.Bet };
            foreach (KeyValuePair<string, string> kv in s.Rounds[0].Custom) if (!custom.ContainsKey(kv.Key)) custom[kv.Key] = kv.Value;
            oppn.Inbox.Add(new JsonObject { ["msg"] = "new_challenge", ["custom"] = custom });
        }

        JsonObject o = Ok();
        o["sess_id"] = s.Id;
        o["states"] = new JsonObject { ["you"] = "played", ["oppn"] = "pending" };
        o["to"] = Flat(oppn);
        o["sess_scores"] = new JsonObject { ["you"] = 0, ["oppn"] = 0 };
        o["your_profile_scores"] = Scores(me);
        o["custom"] = Custom(s.Rounds[0].Custom);
        o["wallet"] = new JsonObject { ["currency"] = me.Currency };
        if (s.Bet > 0) o["bet"] = new JsonObject { ["amount"] = s.Bet };
        return o;
    }

    static string Result(double mine, double theirs) => mine > theirs ? "won" : mine < theirs ? "lost" : "draw";

    /// <summary>The opponent's round closes the session: scores are compared and both players' records updated.</summary>
    JsonObject ChallengeReply(Req q)
    {
        Profile me = User(q);
        Session s = _sessions.FirstOrDefault(x => x.Id == q.PathArgs["sess"] && x.Side(me) >= 0)
            ?? throw new ApiError(-40001, "SESSION_NOT_FOUND", "No such session");
        int side = s.Side(me);
        if (s.Completed || s.Rounds[side] != null) throw new ApiError(-40002, "NOT_YOUR_TURN", "Your round is already in");
        Profile other = s.Users[1 - side];
        s.Rounds[side] = PlayRound(q, me);
        s.Completed = true;
        s.End = DateTime.UtcNow;
        double mine = s.Rounds[side].Score, theirs = s.Rounds[1 - side].Score;
        string result = Result(mine, theirs);
        me.Played++;
        other.Played++;
        if (result == "won") { me.Wins++; other.Losses++; }
        if (result == "lost") { me.Losses++; other.Wins++; }
        int myWins = result == "won" ? 1 : 0, theirWins = result == "lost" ? 1 : 0;

        if (q["send_notification"] != null)
        {
            JsonObject custom = new JsonObject
            {
                ["sessid"] = s.Id, ["result"] = Result(theirs, mine),
                ["score"] = new JsonObject { ["you"] = theirs, ["oppn"] = mine },
                ["states"] = new JsonObject { ["you"] = "completed", ["oppn"] = "completed" },
                ["sess_scores"] = new JsonObject { ["you"] = theirWins, ["oppn"] = myWins },
                ["from"] = Flat(me), ["time_str"] = TimeStr(s.End), ["timestamp"] = Stamp(s.End),
            };
            if (s.Bet > 0) custom["bet"] = new JsonObject { ["amount"] = s.Bet, ["total_bet_amount"] = 2 * s.Bet, ["earnings"] = theirWins * 2 * s.Bet };
            foreach (KeyValuePair<string, string> kv in s.Rounds[side].Custom) if (!custom.ContainsKey(kv.Key)) custom[kv.Key] = kv.Value;
            other.Inbox.Add(new JsonObject { ["msg"] = "challenge_reply", ["custom"] = custom });
        }

        JsonObject o = Ok();
        o["sess_id"] = s.Id;
        o["states"] = new JsonObject { ["you"] = "completed", ["oppn"] = "completed" };
        o["score"] = new JsonObject { ["you"] = mine, ["oppn"] = theirs };
        o["sess_scores"] = new JsonObject { ["you"] = myWins, ["oppn"] = theirWins };
        o["result"] = result;
        o["your_profile_scores"] = Scores(me);
        o["wallet"] = new JsonObject { ["currency"] = me.Currency };
        if (s.Bet > 0) o["bet"] = new JsonObject { ["amount"] = s.Bet, ["total_bet_amount"] = 2 * s.Bet, ["earnings"] = myWins * 2 * s.Bet };
        o["custom"] = Custom(s.Rounds[side].Custom);
        return o;
    }

    /// <summary>An open session ends for both players and the other one is told; a finished one is only hidden from the caller.</summary>
    void DeleteSession(Profile me, string sessId)
    {
        Session s = _sessions.FirstOrDefault(x => x.Id == sessId && x.Side(me) >= 0 && !x.Hidden[x.Side(me)])
            ?? throw new ApiError(-40001, "SESSION_NOT_FOUND", "No such session");
        if (s.Completed)
        {
            s.Hidden[s.Side(me)] = true;
            return;
        }
        _sessions.Remove(s);
        JsonObject byUser = new JsonObject();
        foreach (string key in new[] { "first_name", "last_name", "fbid", "district" }) Put(byUser, key, me.Attr(key));
        s.Users[1 - s.Side(me)].Inbox.Add(Event("session_closed", new JsonObject
        {
            ["sessid"] = s.Id, ["by_user"] = byUser, ["time"] = Stamp(DateTime.UtcNow), ["time_str"] = TimeStr(DateTime.UtcNow),
        }));
    }

    JsonObject BulkDelete(Req q)
    {
        Profile me = User(q);
        JsonArray failed = new JsonArray();
        foreach (JsonNode id in JsonNode.Parse(Need(q, "sessions")).AsArray())
        {
            try { DeleteSession(me, (string)id); }
            catch (ApiError e)
            {
                failed.Add(new JsonObject
                {
                    ["sess_id"] = (string)id,
                    ["error"] = new JsonObject { ["message"] = e.Message, ["code"] = e.Code, ["code_str"] = e.CodeStr },
                });
            }
        }
        JsonObject o = Ok();
        o["failed_count"] = failed.Count;
        o["failed_requests"] = failed;
        return o;
    }

    // ------------------------------------------------------------------ leaderboards

    static double Metric(Profile p, string kind) => kind switch
    {
        "level" => p.Level, "rp" => p.Rp, "wins" => p.Wins, "played" => p.Played, "xp" => p.Xp, "ratio" => Ratio(p),
        "distance-incr" or "distance-decr" => p.Distance,
        _ => p.Best,
    };

    /// <summary>GM asks for "best" and "distance"; they are the personal-best and distance boards.</summary>
    static string BoardKind(string type)
    {
        string kind = type == "best" ? "personal-best-incr" : type == "distance" ? "distance-incr" : type;
        return BoardKinds.Contains(kind) ? kind : throw new ApiError(-10002, "INVALID_PARAMS", "Unknown leaderboard type " + type);
    }

    static List<Profile> Rank(IEnumerable<Profile> players, string kind) =>
        (kind.EndsWith("-decr") ? players.OrderBy(p => Metric(p, kind)) : players.OrderByDescending(p => Metric(p, kind)))
            .ThenBy(p => p.Mode + "/" + p.Id).ToList();

    // the ranked players from start, at most limit of them, each with its attribs
    static JsonArray Rows(List<Profile> ranked, int start, int limit)
    {
        JsonArray rows = new JsonArray();
        for (int i = start; i < ranked.Count && i < start + limit; i++)
        {
            JsonObject row = Row(ranked[i], i + 1);
            row["user"] = new JsonObject { ["attribs"] = Attribs(ranked[i], false) };
            rows.Add(row);
        }
        return rows;
    }

    JsonObject UserLeaderboard(Req q)
    {
        Profile me = User(q);
        string kind = BoardKind(Need(q, "type"));
        int start = Int(q["start"], 0), limit = Int(q["limit"], 10);
        IEnumerable<Profile> field = kind == "district" ? _profiles.Values.Where(p => p.Attr("district") == me.Attr("district")) : _profiles.Values;
        List<Profile> all = Rank(field, kind);
        List<Profile> friends = Rank(FriendsOf(me).Append(me), kind);

        JsonObject you = Row(me, all.IndexOf(me) + 1);
        you.Remove("rank");
        you["rank_global"] = all.IndexOf(me) + 1;
        you["rank_friends"] = friends.IndexOf(me) + 1;
        JsonArray friendRows = new JsonArray();
        for (int i = start; i < friends.Count && i < start + limit; i++)
        {
            Profile f = friends[i];
            JsonObject row = new JsonObject();
            Put(row, "fbid", f.Attr("fbid"));
            Put(row, "deviceid", f.Attr("deviceid"));
            Put(row, "fname", f.Attr("first_name"));
            Put(row, "lname", f.Attr("last_name"));
            foreach (KeyValuePair<string, JsonNode> kv in Row(f, i + 1).ToList()) row[kv.Key] = kv.Value.DeepClone();
            Put(row, "picture_url", f.Attr("picture_url"));
            Put(row, "district", f.Attr("district"));
            friendRows.Add(row);
        }
        JsonObject board = new JsonObject { ["you"] = you, ["global"] = Rows(all, start, limit), ["friends"] = friendRows };
        return With(Ok(), "leaderboards", new JsonObject { [kind] = board });
    }

    /// <summary>"district" ranks the twelve districts by their players' summed best scores; other kinds rank players.</summary>
    JsonObject GlobalLeaderboard(Req q)
    {
        string type = Need(q, "type");
        int start = Int(q["start"], 0), limit = Int(q["limit"], 10);
        JsonObject boards = new JsonObject();
        if (type == "district" || type == "districts")
        {
            var districts = Enumerable.Range(1, 12).Select(n => "District " + n)
                .Select(name => (Name: name, Players: _profiles.Values.Where(p => p.Attr("district") == name).ToList()))
                .OrderByDescending(d => d.Players.Sum(p => p.Best)).ToList();
            JsonArray rows = new JsonArray();
            for (int i = start; i < districts.Count && i < start + limit; i++)
            {
                List<Profile> ps = districts[i].Players;
                int wins = ps.Sum(p => p.Wins), played = ps.Sum(p => p.Played);
                rows.Add(new JsonObject
                {
                    ["rank"] = i + 1, ["level"] = ps.Count > 0 ? ps.Max(p => p.Level) : 0, ["wins"] = wins, ["played"] = played,
                    ["rp"] = ps.Sum(p => p.Rp), ["ratio"] = played > 0 ? (double)wins / played : 0,
                    ["best"] = ps.Sum(p => p.Best), ["distance"] = ps.Sum(p => p.Distance),
                    ["district"] = new JsonObject { ["name"] = districts[i].Name },
                });
            }
            boards[type] = rows;
        }
        else
        {
            string kind = BoardKind(type);
            boards[kind] = new JsonObject { ["all"] = Rows(Rank(_profiles.Values, kind), start, limit) };
        }
        return With(Ok(), "leaderboards", boards);
    }

    // ------------------------------------------------------------------ leagues

    static (int Id, DateTime Start, DateTime End) League(DateTime t)
    {
        int id = (int)Math.Floor((t - FirstMonday).TotalDays / 7);
        DateTime start = FirstMonday.AddDays(7 * id);
        return (id, start, start.AddDays(7));
    }

    JsonObject LeagueTime(Req q)
    {
        DateTime now = DateTime.UtcNow;
        var league = League(now);
        TimeSpan left = league.End - now;
        JsonObject o = Ok();
        o["league"] = new JsonObject
        {
            ["league_id"] = league.Id, ["start_time"] = TimeStr(league.Start), ["end_time"] = TimeStr(league.End),
            ["start_time_timestamp"] = Stamp(league.Start), ["end_time_timestamp"] = Stamp(league.End),
        };
        o["time_remaining"] = new JsonObject
        {
            ["days"] = left.Days, ["hours"] = left.Hours, ["minutes"] = left.Minutes, ["seconds"] = left.Seconds,
            ["total_seconds"] = (int)left.TotalSeconds,
        };
        return o;
    }

    /// <summary>The caller's finished matches of last week's league, counted per opponent.</summary>
    JsonObject WeeklyResults(Req q)
    {
        Profile me = User(q);
        var league = League(DateTime.UtcNow.AddDays(-7));
        List<Session> done = _sessions.Where(s => s.Completed && s.Side(me) >= 0 && s.End >= league.Start && s.End < league.End).ToList();
        var perOpponent = new Dictionary<Profile, (int Wins, int Losses)>();
        int wins = 0, losses = 0, betWins = 0, betLosses = 0, betPlayed = 0;
        double earnings = 0;
        foreach (Session s in done)
        {
            int side = s.Side(me);
            string result = Result(s.Rounds[side].Score, s.Rounds[1 - side].Score);
            Profile other = s.Users[1 - side];
            perOpponent.TryGetValue(other, out var tally);
            if (result == "won") { wins++; tally.Wins++; }
            if (result == "lost") { losses++; tally.Losses++; }
            perOpponent[other] = tally;
            if (s.Bet > 0)
            {
                betPlayed++;
                if (result == "won") { betWins++; earnings += s.Bet; }
                if (result == "lost") { betLosses++; earnings -= s.Bet; }
            }
        }
        JsonArray winList = new JsonArray(), lossList = new JsonArray();
        foreach (var kv in perOpponent)
        {
            JsonObject user = new JsonObject();
            foreach (string key in IdentityKeys) Put(user, key, kv.Key.Attr(key));
            user["profile_scores"] = Scores(kv.Key);
            JsonObject row = new JsonObject { ["wins"] = kv.Value.Wins, ["losses"] = kv.Value.Losses, ["user"] = user };
            if (kv.Value.Wins > 0) winList.Add(row);
            if (kv.Value.Losses > 0) lossList.Add(row.DeepClone());
        }
        JsonObject o = Ok();
        o["league_id"] = league.Id;
        o["results"] = new JsonObject
        {
            ["total_played"] = done.Count, ["total_wins"] = wins, ["total_losses"] = losses,
            ["total_oppn"] = perOpponent.Count, ["win_percentage"] = done.Count > 0 ? 100.0 * wins / done.Count : 0,
            ["bets"] = new JsonObject { ["wins"] = betWins, ["losses"] = betLosses, ["played"] = betPlayed, ["earnings"] = earnings },
            ["win_list"] = winList, ["loss_list"] = lossList,
        };
        return o;
    }

    // ------------------------------------------------------------------ gifts

    /// <summary>Each friend gets the request in their gift list and a gift_requested notification.</summary>
    JsonObject SendGiftRequest(Req q)
    {
        Profile me = User(q);
        string gift = q["custom:gift"] ?? "";
        DateTime now = DateTime.UtcNow, expiry = now.AddSeconds(Int(q["expiry"], 86400));
        foreach (Profile friend in FriendsOf(me))
        {
            Gift g = new Gift { Id = NewId("gift"), Value = gift, From = me, To = friend, Created = now, Expiry = expiry };
            _gifts.Add(g);
            friend.Inbox.Add(Event("gift_requested", new JsonObject
            {
                ["req_id"] = g.Id, ["extra"] = new JsonObject { ["gift"] = gift },
                ["from"] = new JsonObject { ["attribs"] = Attribs(me, false), ["mode"] = me.Mode, ["id"] = me.Id },
                ["expiry_time"] = Expiry(expiry),
            }));
        }
        return Ok();
    }

    JsonObject GiftRequestList(Req q)
    {
        Profile me = User(q);
        IEnumerable<Gift> open = _gifts.Where(g => g.To == me && !g.Answered && g.Expiry > DateTime.UtcNow);
        open = q["sort"] == "desc" ? open.OrderByDescending(g => g.Created) : open.OrderBy(g => g.Created);
        List<Gift> page = open.Skip(Int(q["start"], 0)).Take(Int(q["limit"], int.MaxValue)).ToList();
        JsonArray requests = new JsonArray();
        foreach (Gift g in page)
        {
            JsonObject user = new JsonObject();
            Put(user, "fbid", g.From.Attr("fbid"));
            Put(user, "deviceid", g.From.Attr("deviceid"));
            user["mode"] = g.From.Mode;
            foreach (string key in new[] { "first_name", "last_name", "picture_url", "district" }) Put(user, key, g.From.Attr(key));
            requests.Add(new JsonObject
            {
                ["id"] = g.Id, ["extra"] = new JsonObject { ["gift"] = g.Value }, ["expiry_time"] = Expiry(g.Expiry), ["user"] = user,
            });
        }
        JsonObject o = Ok();
        o["count"] = page.Count;
        o["requests"] = requests;
        return o;
    }

    /// <summary>An accepted request sends the gift back to the asker as a gift_received notification.</summary>
    JsonObject ReplyGiftRequest(Req q)
    {
        Profile me = User(q);
        string id = Need(q, "request_id"), resp = Need(q, "resp");
        Gift g = _gifts.FirstOrDefault(x => x.Id == id && x.To == me && !x.Answered)
            ?? throw new ApiError(-50001, "GIFT_REQUEST_NOT_FOUND", "No such gift request");
        if (resp != "accept" && resp != "deny") throw new ApiError(-10002, "INVALID_PARAMS", "resp must be accept or deny");
        g.Answered = true;
        if (resp == "accept")
        {
            g.From.Inbox.Add(Event("gift_received", new JsonObject
            {
                ["req_id"] = g.Id, ["extra"] = new JsonObject { ["gift"] = q["custom:gift"] ?? g.Value },
                ["from"] = new JsonObject { ["attribs"] = Attribs(me, false) },
            }));
        }
        return Ok();
    }
}
