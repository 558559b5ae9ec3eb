// Stand-in for the vendor's account service (sign-in, sign-up with an e-mailed code, password
// reset, log-out, licences), not a rebuild of it: accounts and tokens live in memory, and each
// e-mailed code is written to the log instead of being mailed. It grants no licence:
// /api/v1/check/permission always answers ExpireOrNotRegister, and an account has no licences.
// Every answer is {"code": <result name>, "data": <payload or null>}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;

namespace Server
{
    internal sealed class AccountApi : IApiPart
    {
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan CodeInterval = TimeSpan.FromSeconds(60);

        private sealed class SentCode
        {
            public string Type;
            public string Code;
            public DateTime SentAt;
        }

        private readonly TextWriter _log;
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _passwords = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, SentCode> _codes = new Dictionary<string, SentCode>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();

        public AccountApi(TextWriter log)
        {
            _log = log;
        }

        public bool Handle(HttpListenerContext context)
        {
            string code;
            object data = null;
            lock (_lock)
            {
                switch (context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath)
                {
                    case "POST /api/v1/oauth/token":
                        code = Token(StandInServer.ReadJson(context), out data);
                        break;
                    case "POST /api/v1/check/permission":
                    case "POST /api/v1/permissions/gift-expire-time":
                        // No licence is granted, checked or extended here.
                        code = "ExpireOrNotRegister";
                        break;
                    case "GET /api/v1/permissions":
                        code = Email(context) == null ? "EmailPwdInputError" : "Success";
                        data = new object[0];
                        break;
                    case "GET /api/v1/account/logout":
                        _tokens.Remove(Bearer(context) ?? "");
                        code = "Success";
                        break;
                    case "POST /api/v1/account/send-code":
                        code = SendCode(StandInServer.ReadJson(context));
                        break;
                    case "POST /api/v1/account/register":
                        code = Register(StandInServer.ReadJson(context));
                        break;
                    case "POST /api/v1/account/reset-password":
                        code = ResetPassword(StandInServer.ReadJson(context));
                        break;
                    default:
                        return false;
                }
            }
            StandInServer.WriteJson(context, new { code, data });
            return true;
        }

        private string Token(JsonElement body, out object data)
        {
            data = null;
            var email = Text(body, "username");
            if (Text(body, "grant_type") != "password")
            {
                return "UnkownException";
            }
            if (!_passwords.TryGetValue(email ?? "", out var password))
            {
                return "EmailNotExist";
            }
            if (password != Text(body, "password"))
            {
                return "EmailPwdInputError";
            }
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            _tokens[token] = email;
            data = new
            {
                access_token = token,
                token_type = "Bearer",
                expires_in = 7200,
                auth = new { total_devices = 0, used_devices = 0, devices = new string[0] }
            };
            return "Success";
        }

        private string SendCode(JsonElement body)
        {
            var email = Text(body, "email") ?? "";
            var type = Text(body, "type");
            if (!email.Contains('@'))
            {
                return "EmailError";
            }
            if (type == "signup" && _passwords.ContainsKey(email))
            {
                return "AlreadyRegistered";
            }
            if (type == "reset" && !_passwords.ContainsKey(email))
            {
                return "EmailNotExist";
            }
            if (_codes.TryGetValue(email, out var last) && DateTime.UtcNow - last.SentAt < CodeInterval)
            {
                return "TooRecent";
            }
            var code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            _codes[email] = new SentCode { Type = type, Code = code, SentAt = DateTime.UtcNow };
            _log.WriteLine($"E-mail to {email}: {type} verification code {code}");
            return "Success";
        }

        private string Register(JsonElement body)
        {
            var email = Text(body, "email") ?? "";
            if (_passwords.ContainsKey(email))
            {
                return "AlreadyRegistered";
            }
            var result = UseCode(email, "signup", Text(body, "code"));
            if (result == "Success")
            {
                _passwords[email] = Text(body, "password");
                _log.WriteLine($"Account {email} signed up");
            }
            return result;
        }

        private string ResetPassword(JsonElement body)
        {
            var email = Text(body, "email") ?? "";
            var password = Text(body, "password");
            if (!_passwords.TryGetValue(email, out var old))
            {
                return "EmailNotExist";
            }
            if (old == password)
            {
                return "PasswordEqualsOld";
            }
            var result = UseCode(email, "reset", Text(body, "code"));
            if (result == "Success")
            {
                _passwords[email] = password;
                // Its tokens end with the old password.
                foreach (var token in _tokens.Where(t => t.Value == email).Select(t => t.Key).ToList())
                {
                    _tokens.Remove(token);
                }
                _log.WriteLine($"Account {email} has a new password");
            }
            return result;
        }

        /// <summary>
        /// Accepts the code last sent to email for type once, within its lifetime.
        /// </summary>
        private string UseCode(string email, string type, string code)
        {
            if (!_codes.TryGetValue(email, out var sent) || sent.Type != type || sent.Code != code)
            {
                return "VertifyCodeError";
            }
            if (DateTime.UtcNow - sent.SentAt > CodeLifetime)
            {
                return "TokenExpired";
            }
            _codes.Remove(email);
            return "Success";
        }

        private string Email(HttpListenerContext context)
        {
            return _tokens.TryGetValue(Bearer(context) ?? "", out var email) ? email : null;
        }

        private static string Bearer(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"];
            return header != null && header.StartsWith("Bearer ") ? header.Substring(7) : null;
        }

        private static string Text(JsonElement body, string name)
        {
            return body.ValueKind == JsonValueKind.Object && body.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
        }
    }
}
