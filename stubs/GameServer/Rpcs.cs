// Stand-in of the game server and its CDN: the eight RPCs of Protocol/* and MethodId, by URL path.
// Result codes are the client's enums (SmsCodeResponse.Errors, LogonResponse.Errors,
// ActiveProductResponse.Errors, UpdateUserNickNameResponse.Errors, GetServerVersionResponse.Error).
// Users (with their tokens) live in `<data>/users.json`; SMS codes are kept in memory and printed
// as `SMS <mobile> <code>` (the SMS gateway stand-in). Activation always refuses (the licence
// server stand-in). The online config comes from `<data>/online_config.json`.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    // The JSON shapes the client reads (Protocol.User.UserData/UserProductData,
    // Protocol.Products.ActivationCodeData), plus the tokens the server keeps per user.
    public sealed class UserData
    {
        public long id;
        public string mobile;
        public string name;
        public long registerTime;
        public long lastLoginDate;
        public string deviceId;
    }

    public sealed class ActivationCodeData
    {
        public int id;
        public string code;
        public string menu;
        public int maxNum;
        public int currentNum;
        public long createTime;
        public int xyProductId;
        public string productCode;
    }

    public sealed class UserProductData
    {
        public int productId;
        public string productCode;
        public string productName;
        public string deviceId;
    }

    public sealed class UserRecord
    {
        public UserData user;
        public List<string> tokens = new();
        public List<ActivationCodeData> ownedActivationCodes = new();
        public List<UserProductData> activatedProducts = new();
    }

    public sealed class Rpcs
    {
        public const string UsersFileName = "users.json";
        private const int MaxNickNameLength = 16;

        private readonly string m_data;
        private readonly Packages m_packages;
        private readonly TimeSpan m_smsInterval;
        private readonly object m_lock = new();
        private readonly Dictionary<string, (string code, DateTime sent)> m_smsCodes = new();

        public Rpcs(string data, Packages packages, int smsIntervalSeconds)
        {
            m_data = data;
            m_packages = packages;
            m_smsInterval = TimeSpan.FromSeconds(smsIntervalSeconds);
        }

        public static JObject Answer(int code, string msg, JObject map = null) =>
            new JObject { ["resultCode"] = code, ["resultMsg"] = msg, ["resultMap"] = map ?? new JObject() };

        /// <summary>The answer of the RPC at `path` (e.g. `user/refresh`), or null for an unknown path.</summary>
        public JObject Call(string path, NameValueCollection p)
        {
            switch (path)
            {
                case "version/check": return m_packages.Check("app", p);
                case "product/checkVersion":
                    string code = p["data"];
                    if (string.IsNullOrEmpty(code) || code.IndexOfAny(new[] { '/', '\\' }) >= 0 || code.StartsWith('.'))
                        return Answer(1, $"bad product code '{code}'");
                    return m_packages.Check("products/" + code, p);
            }
            lock (m_lock)
            {
                switch (path)
                {
                    case "user/registerOrLogin": return RegisterOrLogin(p);
                    case "user/sendRegisterSms": return SendRegisterSms(p);
                    case "activation/activate": return Activate(p);
                    case "user/refresh": return Refresh(p);
                    case "user/updateNickName": return UpdateNickName(p);
                    case "config/updateOnlineConfig": return OnlineConfig();
                    default: return null;
                }
            }
        }

        // id 1. SmsCodeResponse.Errors: OK 0, SERVER_ERROR 1, TOO_SHORT 2.
        private JObject SendRegisterSms(NameValueCollection p)
        {
            string mobile = p["mobile"];
            if (mobile == null || !Regex.IsMatch(mobile, @"^1\d{10}$"))
                return Answer(1, $"not a mobile number: '{mobile}'");
            if (m_smsCodes.TryGetValue(mobile, out var last) && DateTime.UtcNow - last.sent < m_smsInterval)
                return Answer(2, $"a code was sent less than {m_smsInterval.TotalSeconds} s ago");
            string code = RandomNumberGenerator.GetInt32(10000).ToString("D4");
            m_smsCodes[mobile] = (code, DateTime.UtcNow);
            Console.WriteLine($"SMS {mobile} {code}");
            return Answer(0, "OK");
        }

        // id 0. LogonResponse.Errors: OK 0, WrongSmsCode 1. The code is used up by a login.
        private JObject RegisterOrLogin(NameValueCollection p)
        {
            string mobile = p["mobile"], smsCode = p["smsCode"];
            if (mobile == null || !m_smsCodes.TryGetValue(mobile, out var sent) || sent.code != smsCode)
                return Answer(1, "wrong sms code");
            m_smsCodes.Remove(mobile);

            List<UserRecord> users = LoadUsers();
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            UserRecord rec = users.FirstOrDefault(u => u.user.mobile == mobile);
            bool isNew = rec == null;
            if (isNew)
            {
                rec = new UserRecord
                {
                    user = new UserData
                    {
                        id = users.Count == 0 ? 1 : users.Max(u => u.user.id) + 1,
                        mobile = mobile,
                        name = mobile.Substring(0, 3) + "****" + mobile.Substring(7),
                        registerTime = now,
                    },
                };
                users.Add(rec);
            }
            rec.user.lastLoginDate = now;
            rec.user.deviceId = p["deviceId"];
            string token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            rec.tokens.Add(token);
            SaveUsers(users);

            JObject map = UserMap(rec);
            map["auth"] = new JObject { ["token"] = token };
            return Answer(0, isNew ? "registered" : "logged in", map);
        }

        // id 3. 0 OK, 1 unknown token.
        private JObject Refresh(NameValueCollection p)
        {
            UserRecord rec = FindByToken(LoadUsers(), p["token"]);
            return rec == null ? Answer(1, "unknown token") : Answer(0, "OK", UserMap(rec));
        }

        // id 4. UpdateUserNickNameResponse.Errors: OK 0, SERVER_ERROR 1.
        private JObject UpdateNickName(NameValueCollection p)
        {
            List<UserRecord> users = LoadUsers();
            UserRecord rec = FindByToken(users, p["token"]);
            if (rec == null) return Answer(1, "unknown token");
            string name = p["nickName"]?.Trim();
            if (string.IsNullOrEmpty(name) || name.Length > MaxNickNameLength)
                return Answer(1, $"nickname must have 1 to {MaxNickNameLength} characters");
            rec.user.name = name;
            SaveUsers(users);
            return Answer(0, "OK", new JObject { ["nickName"] = name });
        }

        // id 2. The licence server stand-in: every code is refused with WrongActiveCode (1).
        private JObject Activate(NameValueCollection p)
        {
            UserRecord rec = FindByToken(LoadUsers(), p["token"]);
            return Answer(1, rec == null ? "unknown token" : $"activation code '{p["code"]}' is not valid for '{p["productCode"]}'");
        }

        // id 5. The config file's keys as a flat map of strings; an iOSReviewLock saying
        // inReview:true is sent as inReview:false (the stand-in never puts the app in review).
        private JObject OnlineConfig()
        {
            string path = Path.Combine(m_data, "online_config.json");
            if (!File.Exists(path)) return Answer(1, "no online_config.json");
            var map = new JObject();
            foreach (JProperty prop in JObject.Parse(File.ReadAllText(path)).Properties())
                map[prop.Name] = prop.Value.Type == JTokenType.String ? (string)prop.Value : prop.Value.ToString(Formatting.None);
            if (map["iOSReviewLock"] is JValue lockValue)
            {
                string value = (string)lockValue;
                string safe = Regex.Replace(value, @"(^|,)\s*inReview\s*:\s*true\s*(?=,|$)", "$1inReview:false", RegexOptions.IgnoreCase);
                if (safe != value) Console.WriteLine($"  iOSReviewLock '{value}' sent as '{safe}' (never in review)");
                map["iOSReviewLock"] = safe;
            }
            return Answer(0, "OK", map);
        }

        private static JObject UserMap(UserRecord rec) => new JObject
        {
            ["user"] = JObject.FromObject(rec.user),
            ["ownedActivationCodes"] = JArray.FromObject(rec.ownedActivationCodes),
            ["activatedProducts"] = JArray.FromObject(rec.activatedProducts),
        };

        private static UserRecord FindByToken(List<UserRecord> users, string token) =>
            string.IsNullOrEmpty(token) ? null : users.FirstOrDefault(u => u.tokens.Contains(token));

        private List<UserRecord> LoadUsers()
        {
            string path = Path.Combine(m_data, UsersFileName);
            if (!File.Exists(path)) return new List<UserRecord>();
            return JsonConvert.DeserializeObject<List<UserRecord>>(File.ReadAllText(path)) ?? new List<UserRecord>();
        }

        private void SaveUsers(List<UserRecord> users)
        {
            string path = Path.Combine(m_data, UsersFileName);
            File.WriteAllText(path + ".tmp", JsonConvert.SerializeObject(users, Formatting.Indented));
            File.Move(path + ".tmp", path, true);
        }
    }
}
