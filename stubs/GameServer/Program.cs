// Stand-in of the game server and its CDN (the real server cannot be had): an HttpListener on
// http://127.0.0.1:<port>/ only. RPC paths (`user/registerOrLogin`, …) answer
// {"resultCode","resultMsg","resultMap"} JSON (Rpcs.cs); `/cdn/<path>` serves the data folder and
// the packages made from it (Packages.cs). Requests may carry their fields as a form body, a query
// string or a JSON body. One console line per request. `data/files/` holds the sample files of the
// TestDownloader debug entry.
// Usage: dotnet run --project stubs/GameServer -- --port <port> [--data <dir>] [--sms-interval <s>]
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0, smsInterval = 30;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                string next = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(next, out port)) i++;
                else if (args[i] == "--data" && next != null) { data = next; i++; }
                else if (args[i] == "--sms-interval" && int.TryParse(next, out smsInterval)) i++;
                else { port = 0; break; }
            }
            if (port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: GameServer --port <port> [--data <dir>] [--sms-interval <seconds>]");
                return 2;
            }
            data = Path.TrimEndingDirectorySeparator(Path.GetFullPath(data ?? Path.Combine(ProjectDir(), "data")));
            if (!Directory.Exists(data))
            {
                Console.Error.WriteLine("data folder not found: " + data);
                return 2;
            }

            Start(port, data, smsInterval);
            Console.WriteLine($"GameServer stand-in listening on http://127.0.0.1:{port}/ (CDN /cdn/), data {data}");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }

        /// <summary>Serves the data folder on the port until the returned listener is stopped.</summary>
        public static HttpListener Start(int port, string data, int smsInterval)
        {
            var packages = new Packages(data);
            var rpcs = new Rpcs(data, packages, smsInterval);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (HttpListenerException) { break; }
                    catch (ObjectDisposedException) { break; }
                    Task.Run(() => Handle(ctx, rpcs, packages));
                }
            });
            return listener;
        }

        /// <summary>The folder holding GameServer.csproj, found upwards from the program's folder.</summary>
        private static string ProjectDir()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "GameServer.csproj"))) return dir.FullName;
            return Directory.GetCurrentDirectory();
        }

        private static void Handle(HttpListenerContext ctx, Rpcs rpcs, Packages packages)
        {
            HttpListenerRequest req = ctx.Request;
            int status = 200;
            string note = "";
            byte[] body;
            string type = "application/json; charset=utf-8";
            try
            {
                string path = req.Url.AbsolutePath;
                if (path.StartsWith("/cdn/", StringComparison.Ordinal))
                {
                    body = packages.GetCdnFile(Uri.UnescapeDataString(path.Substring(5)));
                    type = "application/octet-stream";
                    if (body == null) { status = 404; body = Encoding.UTF8.GetBytes("not found"); type = "text/plain"; }
                    else note = body.Length + " bytes";
                }
                else
                {
                    JObject answer = rpcs.Call(path.Trim('/'), ReadFields(req));
                    if (answer == null) { status = 404; body = Encoding.UTF8.GetBytes("no such method"); type = "text/plain"; }
                    else
                    {
                        body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                        note = "resultCode " + answer["resultCode"] + " " + answer["resultMsg"];
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                note = ex.GetType().Name + ": " + ex.Message;
                body = Encoding.UTF8.GetBytes(note);
                type = "text/plain";
            }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {req.HttpMethod} {req.Url.PathAndQuery} -> {status} {note}");
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("  response not sent: " + ex.Message);
            }
        }

        /// <summary>Query fields, overlaid by the body's fields (JSON object or form-urlencoded).</summary>
        private static NameValueCollection ReadFields(HttpListenerRequest req)
        {
            NameValueCollection fields = HttpUtility.ParseQueryString(req.Url.Query, Encoding.UTF8);
            if (!req.HasEntityBody) return fields;
            string text;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            bool json = (req.ContentType ?? "").Contains("json") || text.TrimStart().StartsWith("{");
            if (json)
            {
                foreach (var prop in JObject.Parse(text).Properties())
                {
                    JToken v = prop.Value;
                    fields[prop.Name] = v.Type switch
                    {
                        JTokenType.Null => null,
                        JTokenType.String => (string)v,
                        JTokenType.Boolean => (bool)v ? "true" : "false",
                        JTokenType.Integer or JTokenType.Float => Convert.ToString(((JValue)v).Value, CultureInfo.InvariantCulture),
                        _ => v.ToString(Formatting.None),
                    };
                }
            }
            else
            {
                NameValueCollection form = HttpUtility.ParseQueryString(text, Encoding.UTF8);
                foreach (string key in form.AllKeys) if (key != null) fields[key] = form[key];
            }
            return fields;
        }
    }
}
