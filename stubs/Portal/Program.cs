// Stand-in for the insurer's two agent portals and the vendor's registration server, for tests and
// tries: one HTTP server on 127.0.0.1 serving, from portal-data.json, the old HTML portal that the
// app's AngleSharp scrapers read (OldPortal.cs), the new JSON portal that the new-portal clients call
// (NewPortal.cs), and the registration endpoint, which always refuses.
// Usage: Portal PORT [DATAFILE]; the app reaches it when TALSARO_SERVER=127.0.0.1:PORT.
using System.Net;
using System.Text;
using System.Text.Json;
using TalsaRo.PortalStub;

var port = args.Length > 0 ? int.Parse(args[0]) : 5089;
var file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "portal-data.json");
var data = JsonSerializer.Deserialize<PortalData>(File.ReadAllText(file), Req.Json);
var oldPortal = new OldPortal(data);
var newPortal = new NewPortal(data);
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Portal stand-in on http://127.0.0.1:{port}/");
while (true)
{
    var ctx = await listener.GetContextAsync();
    Reply reply;
    try
    {
        var req = new Req(ctx.Request);
        reply = req.Path.StartsWith("/api/services/app/Registration/") ? Reply.Json(200, new
        {
            success = false, result = (object)null,
            error = new { message = "No registration found for this system id", details = "Registration refused" }
        })
            : req.Path.StartsWith("/api/agent/") ? newPortal.Handle(req)
            : req.Path.StartsWith("/LICEPS/") ? oldPortal.Handle(req)
            : Reply.Json(404, new { status = 404, error = "Not Found", message = "No such page", path = req.Path });
    }
    catch (Exception ex)
    {
        reply = Reply.Json(500, new { status = 500, error = "Internal Server Error", message = ex.Message });
    }
    var r = ctx.Response;
    r.StatusCode = reply.Status;
    r.ContentType = reply.Type;
    if (reply.Location != null) r.RedirectLocation = reply.Location;
    if (reply.Cookie != null) r.Headers.Add("Set-Cookie", reply.Cookie);
    r.ContentLength64 = reply.Body.Length;
    await r.OutputStream.WriteAsync(reply.Body);
    r.Close();
}

namespace TalsaRo.PortalStub
{
    public record Reply(int Status, string Type, byte[] Body, string Location = null, string Cookie = null)
    {
        public static Reply Html(string body, string cookie = null) =>
            new(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><title>LICEPS</title></head>" + body + "</html>"), null, cookie);
        public static Reply Json(int status, object o) => new(status, "application/json", JsonSerializer.SerializeToUtf8Bytes(o, Req.Json));
        public static Reply Redirect(string to, string cookie) => new(302, "text/html", Array.Empty<byte>(), to, cookie);
    }

    // One request: method, path (without ;jsessionid=...), query, form fields or JSON body, session cookie.
    public class Req
    {
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
        public string Method, Path, Body, Session, Token;
        public Dictionary<string, string> Query = new(), Form = new();

        public Req(HttpListenerRequest r)
        {
            Method = r.HttpMethod;
            var raw = r.RawUrl ?? "/";
            var q = raw.IndexOf('?');
            Path = StripSession(q < 0 ? raw : raw[..q]);
            if (q >= 0) Parse(raw[(q + 1)..], Query);
            using (var s = new StreamReader(r.InputStream, Encoding.UTF8)) Body = s.ReadToEnd();
            if ((r.ContentType ?? "").StartsWith("application/x-www-form-urlencoded")) Parse(Body, Form);
            Session = r.Cookies["JSESSIONID"]?.Value;
            var auth = r.Headers["Authorization"];
            Token = auth != null && auth.StartsWith("Bearer ") ? auth[7..] : null;
        }

        static string StripSession(string path) => System.Text.RegularExpressions.Regex.Replace(path, ";[^/]*", "");

        static void Parse(string s, Dictionary<string, string> into)
        {
            foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var i = pair.IndexOf('=');
                into[WebUtility.UrlDecode(i < 0 ? pair : pair[..i])] = i < 0 ? "" : WebUtility.UrlDecode(pair[(i + 1)..]);
            }
        }

        // The form field whose name ends with the given text ({actionForm.x} behind a portlet prefix).
        public string Field(string end) => Form.FirstOrDefault(f => f.Key.EndsWith(end, StringComparison.OrdinalIgnoreCase)).Value;
        public T Read<T>() => JsonSerializer.Deserialize<T>(string.IsNullOrEmpty(Body) ? "{}" : Body, Json);
    }
}
