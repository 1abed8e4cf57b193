// Stand-in for the game's server, used for local play and tests: it answers the requests of
// src/AsynchronousNetworkManager.cs over HTTP on 127.0.0.1 only. The real server is not rebuilt here.
using System.Net;
using System.Text;
using System.Web;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
string prefix = "http://127.0.0.1:" + port + "/";
HttpListener listener = new HttpListener();
listener.Prefixes.Add(prefix);
listener.Start();
Console.WriteLine("GameServer listening on " + prefix);

GameState state = new GameState();
while (true)
{
    HttpListenerContext context = listener.GetContext();
    HttpListenerRequest request = context.Request;
    Dictionary<string, string> fields = new Dictionary<string, string>();
    (int status, string body) = (500, "error");
    try
    {
        fields = Fields.Read(request);
        (status, body) = state.Handle(request.Url.AbsolutePath, fields);
    }
    catch (Exception e)
    {
        body = "error: " + e.GetType().Name;
    }

    // Logged before answering, so a client that got its answer finds its line in the log.
    string shown = string.Concat(fields.Select(f => " " + f.Key + "=" + f.Value));
    string answer = body.Length > 60 ? body.Substring(0, 60) + "..." : body;
    Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + shown + " -> " + status + " " + answer);
    try
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.Close(Encoding.UTF8.GetBytes(body), true);
    }
    catch (Exception)
    {
        context.Response.Abort();
    }
}

// Reads a request's fields: its query string, then a urlencoded body.
static class Fields
{
    public static Dictionary<string, string> Read(HttpListenerRequest request)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        AddPairs(fields, request.Url.Query.TrimStart('?'));
        if (request.HasEntityBody)
            AddPairs(fields, new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
        return fields;
    }

    private static void AddPairs(Dictionary<string, string> fields, string text)
    {
        System.Collections.Specialized.NameValueCollection pairs = HttpUtility.ParseQueryString(text);
        foreach (string key in pairs.AllKeys.Where(k => k != null))
            fields[key] = pairs[key];
    }
}
