/*
 * Starts the site under test on copies of src and drives it over HTTP. Site copies src to a temp
 * directory without its logs or SQLite files, rewrites Web.config, runs start.sh on a port, and
 * polls PanelRequest.aspx until the site answers. Sites builds the three deployments once for the
 * "site" collection, and Dispose stops each server and deletes its copy.
 */
using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;
using MySqlConnector;
using Xunit;

namespace Dordenor.Tests;

// A copy of src/ served by the README's start command, its Web.config naming the deployment's erp_type and dordenor_url.
public sealed class Site : IDisposable
{
    public const string Panel = "http://localhost/dordenor/panel";
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly Process server;
    readonly HttpClient client = NewClient();
    public readonly string Dir = Directory.CreateTempSubdirectory("dordenor").FullName;
    public readonly string Url;

    public Site(int port, string erpType, string dordenorUrl = Panel)
    {
        // After the script given to -c, bash fills $0 first, so $0 is the temp copy and $1 is src;
        // the trailing "/." also copies hidden files.
        Process.Start("bash", ["-c", "cp -r \"$1\"/. \"$0\" && rm -f \"$0\"/App_Data/*.log* \"$0\"/App_Data/*.sqlite", Dir, Path.Combine(Root, "src")]).WaitForExit();
        var config = Path.Combine(Dir, "Web.config");
        // Only the exact text "Aplus" in quotes and the Panel URL are replaced, so Web.config must
        // contain both as written; an empty dordenorUrl removes the URL.
        File.WriteAllText(config, File.ReadAllText(config).Replace("\"Aplus\"", $"\"{erpType}\"").Replace(Panel, dordenorUrl));
        server = Process.Start(Path.Combine(Root, "start.sh"), [port.ToString(), Dir]);
        Url = $"http://127.0.0.1:{port}/";
        // Every failed try, including a failed status assertion, is swallowed until 120 seconds
        // have passed; after that the exception leaves the constructor.
        for (var wait = Stopwatch.StartNew(); ; Thread.Sleep(500))
        {
            try { Get("PanelRequest.aspx"); return; }
            catch (Exception) when (wait.Elapsed.TotalSeconds < 120) { }
        }
    }

    public string Log => File.ReadAllText(Path.Combine(Dir, "App_Data", "dordenor.log"));

    /// <summary>
    /// Redirects are not followed, so a test can check a 302 and its Location header.
    /// </summary>
    public static HttpClient NewClient() => new(new HttpClientHandler { AllowAutoRedirect = false });

    public string Get(string path, HttpClient with = null) => Send(with ?? client, HttpMethod.Get, path).Content.ReadAsStringAsync().Result;

    // Posts the form of a page back with its hidden fields and the given ones, as a browser does.
    public HttpResponseMessage Post(HttpClient with, string path, string page, Dictionary<string, string> fields)
    {
        // TryAdd keeps any field the caller passed over a hidden input of the same name; the
        // pattern only matches tags that start with type="hidden".
        foreach (Match input in Regex.Matches(page, "<input type=\"hidden\" [^>]*>"))
            fields.TryAdd(Attribute(input.Value, "name"), WebUtility.HtmlDecode(Attribute(input.Value, "value")));
        return Send(with, HttpMethod.Post, path, new FormUrlEncodedContent(fields));
    }

    HttpResponseMessage Send(HttpClient with, HttpMethod method, string path, HttpContent content = null)
    {
        var response = with.Send(new HttpRequestMessage(method, Url + path) { Content = content });
        Assert.True(response.StatusCode is HttpStatusCode.OK or HttpStatusCode.Found, $"{path}: {response.StatusCode}");
        return response;
    }

    /// <summary>
    /// If the attribute is absent, the match fails and this returns "".
    /// </summary>
    static string Attribute(string tag, string name) => Regex.Match(tag, $" {name}=\"([^\"]*)\"").Groups[1].Value;

    // Runs SQL on the stand-in A+ database as the user that conn_aplus names; values are @p0, @p1...
    public static object Aplus(string sql, params object[] values)
    {
        using var connection = new MySqlConnection("Server=localhost;User ID=aplus;Password=aplus");
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        for (var i = 0; i < values.Length; i++)
            command.Parameters.AddWithValue($"@p{i}", values[i]);
        // Returns the first column of the first row, or null when there are no rows.
        return command.ExecuteScalar();
    }

    public void Dispose()
    {
        // Killing the whole tree also stops the server that start.sh launched.
        server.Kill(entireProcessTree: true);
        server.WaitForExit();
        Directory.Delete(Dir, recursive: true);
    }
}

// The deployments the tests serve: each a copy of the site, started once for all the tests.
public sealed class Sites : IDisposable
{
    public readonly Site Aplus = new(18080, "Aplus");
    public readonly Site Facts = new(18082, "Facts");
    public readonly Site Sxe = new(18084, "Sxe", dordenorUrl: "");

    public void Dispose()
    {
        Aplus.Dispose();
        Facts.Dispose();
        Sxe.Dispose();
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Sites>
{
}
