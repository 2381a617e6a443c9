// Stand-in for the game's member service (Member/api/v1: Login, Connect, LinkOld, LinkNew),
// written for this project from the client code (LoginManager, LinkDeviceController and
// GalnoVik.Login.RequestResponses). Players, accounts and link codes are kept in a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services
{
    /// <summary>
    /// Every answer is HTTP 200 with the client's BaseResponse&lt;T&gt; shape:
    /// { "ErrorCode": 0, "ErrorMessage": "", "Data": ... }. A refused request answers a non-zero
    /// ErrorCode with Data null (the client reads ErrorCode from the body, so it must get one).
    /// Ids are bare values, as the client's IdentitySerializer writes them: PlayerId a number,
    /// SourceId / AccountId a string.
    /// </summary>
    public class MemberService
    {
        public const int ErrorBadRequest = 1001;
        public const int ErrorInvalidAccount = 1002;
        public const int ErrorInvalidPlayer = 1003;
        public const int ErrorNoData = 1004;
        public const int ErrorUnknownCode = 2001;
        public const int ErrorUsedCode = 2002;
        public const int ErrorExpiredCode = 2003;

        /// <summary>How long a link code lives, in seconds (the LinkOld answer's Expired).</summary>
        public int LinkCodeSeconds { get; set; }

        /// <summary>The server's clock (a test may replace it to expire codes).</summary>
        public Func<DateTime> Clock { get; set; }

        private readonly string _file;
        private readonly object _lock = new object();
        private Store _store;

        public MemberService(string file)
        {
            _file = file;
            LinkCodeSeconds = 300;
            Clock = () => DateTime.UtcNow;
            _store = LoadStore(file);
        }

        #region Handlers

        /// <summary>LoginRequest { Id, Source } -> BaseResponse&lt;LoginResponse { Me { Id }, NewPlayer }&gt;.</summary>
        public Answer Login(string body)
        {
            JObject request;
            if (!TryParse(body, out request))
            {
                return Error(ErrorBadRequest, "Invalid request");
            }

            var account = AccountKey(request);
            if (account == null)
            {
                return Error(ErrorInvalidAccount, "Invalid account id");
            }

            long playerId;
            bool created;
            lock (_lock)
            {
                playerId = FindOrCreatePlayer(account, out created);
                Save();
            }

            var data = new JObject
            {
                ["Me"] = new JObject { ["Id"] = playerId },
                ["NewPlayer"] = created
            };
            return Success(data, string.Format("account {0} player {1}{2}", account, playerId, created ? " (new)" : string.Empty));
        }

        /// <summary>ConnectRequest { From, To } -> BaseResponse&lt;PlayerId&gt;: From joins To's player.</summary>
        public Answer Connect(string body)
        {
            JObject request;
            if (!TryParse(body, out request))
            {
                return Error(ErrorBadRequest, "Invalid request");
            }

            var from = AccountKey(request["From"] as JObject);
            var to = AccountKey(request["To"] as JObject);
            if (from == null || to == null)
            {
                return Error(ErrorInvalidAccount, "Invalid account id");
            }

            long playerId;
            lock (_lock)
            {
                bool created;
                playerId = FindOrCreatePlayer(to, out created);
                _store.Accounts[from] = playerId;
                Save();
            }

            return Success(new JValue(playerId), string.Format("{0} joined to player {1}", from, playerId));
        }

        /// <summary>LinkOldDeviceRequest { PlayerId, Data } -> BaseResponse&lt;LinkOldDeviceResponse { Code, Expired }&gt;.</summary>
        public Answer LinkOld(string body)
        {
            JObject request;
            if (!TryParse(body, out request))
            {
                return Error(ErrorBadRequest, "Invalid request");
            }

            long playerId = ReadLong(request["PlayerId"]);
            string data = ReadString(request["Data"]);
            if (playerId <= 0)
            {
                return Error(ErrorInvalidPlayer, "Invalid player id");
            }
            if (string.IsNullOrEmpty(data))
            {
                return Error(ErrorNoData, "No data");
            }

            string code;
            lock (_lock)
            {
                var now = Clock();
                // Expired and used codes are dropped; a player's earlier open code is replaced.
                var drop = new List<string>();
                foreach (var pair in _store.LinkCodes)
                {
                    if (pair.Value.Used || pair.Value.ExpiresUtc <= now || pair.Value.PlayerId == playerId)
                    {
                        drop.Add(pair.Key);
                    }
                }
                foreach (var key in drop)
                {
                    _store.LinkCodes.Remove(key);
                }

                do
                {
                    code = NewCode();
                } while (_store.LinkCodes.ContainsKey(code));

                _store.LinkCodes[code] = new LinkCode
                {
                    PlayerId = playerId,
                    Data = data,
                    ExpiresUtc = now.AddSeconds(LinkCodeSeconds),
                    Used = false
                };
                Save();
            }

            var answer = new JObject
            {
                ["Code"] = code,
                ["Expired"] = LinkCodeSeconds
            };
            return Success(answer, string.Format("player {0} code {1}", playerId, code));
        }

        /// <summary>LinkNewDeviceRequest { PlayerId, Code } -> BaseResponse&lt;LinkNewDeviceResponse { Data }&gt;, once per code.</summary>
        public Answer LinkNew(string body)
        {
            JObject request;
            if (!TryParse(body, out request))
            {
                return Error(ErrorBadRequest, "Invalid request");
            }

            var code = NormalizeCode(ReadString(request["Code"]));
            string data;
            lock (_lock)
            {
                LinkCode link;
                if (string.IsNullOrEmpty(code) || !_store.LinkCodes.TryGetValue(code, out link))
                {
                    return Error(ErrorUnknownCode, "Unknown code");
                }
                if (link.Used)
                {
                    return Error(ErrorUsedCode, "Code already used");
                }
                if (link.ExpiresUtc <= Clock())
                {
                    return Error(ErrorExpiredCode, "Code expired");
                }

                link.Used = true;
                data = link.Data;
                // The kept save is answered once; it need not be kept after that.
                link.Data = null;
                Save();
            }

            return Success(new JObject { ["Data"] = data }, "code " + code + " used");
        }

        #endregion

        #region Store

        private class Store
        {
            public long NextPlayerId = 1;
            public Dictionary<long, Player> Players = new Dictionary<long, Player>();
            public Dictionary<string, long> Accounts = new Dictionary<string, long>();
            public Dictionary<string, LinkCode> LinkCodes = new Dictionary<string, LinkCode>();
        }

        private class Player
        {
            public long Id;
            public DateTime CreatedUtc;
        }

        private class LinkCode
        {
            public long PlayerId;
            public string Data;
            public DateTime ExpiresUtc;
            public bool Used;
        }

        private long FindOrCreatePlayer(string account, out bool created)
        {
            long playerId;
            if (_store.Accounts.TryGetValue(account, out playerId) && _store.Players.ContainsKey(playerId))
            {
                created = false;
                return playerId;
            }

            playerId = _store.NextPlayerId++;
            _store.Players[playerId] = new Player { Id = playerId, CreatedUtc = Clock() };
            _store.Accounts[account] = playerId;
            created = true;
            return playerId;
        }

        private static Store LoadStore(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    var store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(file));
                    if (store != null)
                    {
                        if (store.Players == null) store.Players = new Dictionary<long, Player>();
                        if (store.Accounts == null) store.Accounts = new Dictionary<string, long>();
                        if (store.LinkCodes == null) store.LinkCodes = new Dictionary<string, LinkCode>();
                        return store;
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[services] Could not read " + file + ": " + e.Message + " (starting empty)");
            }
            return new Store();
        }

        /// <summary>Called under the lock; written to a temporary file first, then moved over.</summary>
        private void Save()
        {
            var dir = Path.GetDirectoryName(_file);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_store, Formatting.Indented));
            File.Move(temp, _file, true);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The account a LoginRequest names, as the client's LoginRequest.GetAccountId builds it:
        /// the id trimmed, upper-cased and without '-', then '@' and the source. The source is
        /// taken as sent (Newtonsoft writes the enum as its number). Null for an empty id.
        /// </summary>
        private static string AccountKey(JObject loginRequest)
        {
            if (loginRequest == null)
            {
                return null;
            }

            var id = ReadString(loginRequest["Id"]);
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }

            var pure = Regex.Replace(id.Trim().ToUpperInvariant(), "-", string.Empty);
            var source = loginRequest["Source"];
            var sourceText = source == null || source.Type == JTokenType.Null ? "None" : source.ToString();
            return pure + "@" + sourceText;
        }

        /// <summary>A bare value, or an object with an "Id" member (tolerated for other id writers).</summary>
        private static string ReadString(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token.Type == JTokenType.Object)
            {
                return ReadString(token["Id"]);
            }
            return token.ToString();
        }

        private static long ReadLong(JToken token)
        {
            long value;
            var text = ReadString(token);
            return text != null && long.TryParse(text, out value) ? value : 0;
        }

        private static bool TryParse(string body, out JObject request)
        {
            request = null;
            try
            {
                request = JsonConvert.DeserializeObject<JObject>(body ?? string.Empty);
            }
            catch (JsonException)
            {
            }
            return request != null;
        }

        private const string CodeLetters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

        private static string NewCode()
        {
            var chars = new char[8];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = CodeLetters[RandomNumberGenerator.GetInt32(CodeLetters.Length)];
            }
            return new string(chars);
        }

        private static string NormalizeCode(string code)
        {
            return code == null ? null : code.Trim().ToUpperInvariant();
        }

        private static Answer Success(JToken data, string note)
        {
            var response = new JObject
            {
                ["ErrorCode"] = 0,
                ["ErrorMessage"] = string.Empty,
                ["Data"] = data
            };
            return Answer.Json(response.ToString(Formatting.None), note);
        }

        private static Answer Error(int code, string message)
        {
            var response = new JObject
            {
                ["ErrorCode"] = code,
                ["ErrorMessage"] = message,
                ["Data"] = null
            };
            return Answer.Json(response.ToString(Formatting.None), string.Format("error {0}: {1}", code, message));
        }

        #endregion
    }
}
