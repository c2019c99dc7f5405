// Stand-in for the app's backend servers: start-up (Main and Start for tests) and request helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BackendServer
{
    /// <summary>A running stand-in backend; State is live (tests may read it, or set billing paid on it).</summary>
    public sealed class BackendHost : IDisposable
    {
        internal BackendHost(WebApplication app, BackendState state, string url) { App = app; State = state; Url = url; }
        public WebApplication App { get; }
        public BackendState State { get; }
        /// <summary>Base address, e.g. http://127.0.0.1:5080 (the real port when started with port 0).</summary>
        public string Url { get; }
        public void WaitForShutdown() => App.WaitForShutdown();
        public void Stop() => Dispose();
        public void Dispose() { App.StopAsync().GetAwaiter().GetResult(); ((IDisposable)App).Dispose(); }
    }

    public static class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            string Arg(string name) => args.Select((a, i) => a.StartsWith(name + "=") ? a.Substring(name.Length + 1) : a == name && i + 1 < args.Length ? args[i + 1] : null).FirstOrDefault(v => v != null);
            using var host = Start(Arg("--urls")?.Split(';')[0] ?? DefaultUrl, Arg("--seed"));
            Console.WriteLine("BackendServer listening on " + host.Url);
            host.WaitForShutdown();
        }

        /// <summary>Starts the server on 127.0.0.1 at the port of <paramref name="url"/> (0 = any free port) with the seed file (default: seed.json next to the program).</summary>
        public static BackendHost Start(string url, string seedPath = null)
        {
            var state = BackendState.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, new Uri(url).Port));
            var app = builder.Build();
            app.Use(async (ctx, next) =>
            {
                // Every environment's base URI and API prefix (e.g. /v1, /v2) lead to the same routes.
                var m = Prefix.Match(ctx.Request.Path.Value ?? "");
                if (m.Success) ctx.Request.Path = m.Groups[1].Success ? m.Groups[1].Value : "/";
                try { await next(); }
                catch (Exception e) when (!ctx.Response.HasStarted)
                {
                    ctx.Response.StatusCode = 500;
                    await ctx.Response.WriteAsJsonAsync(new { status = 500, message = e.Message });
                }
            });
            app.UseRouting();
            ApiEndpoints.Map(app, state);
            app.StartAsync().GetAwaiter().GetResult();
            return new BackendHost(app, state, app.Urls.First().Replace("localhost", "127.0.0.1").TrimEnd('/'));
        }

        static readonly Regex Prefix = new(@"^(?:/api)?/v\d+(/.*)?$");

        // Pairs are split at '&', and at ',' before a known key (the app joins its query pairs with ",").
        static readonly Regex Pair = new(@"&|,(?=(?:access_token|client|state|time|hard_id|app_id|signature|version_id|request_token|username|password)=)");

        public static Dictionary<string, string> Query(HttpContext ctx)
        {
            var d = new Dictionary<string, string>();
            foreach (var part in Pair.Split(ctx.Request.QueryString.Value?.TrimStart('?') ?? "").Where(p => p.Length > 0))
            {
                var i = part.IndexOf('=');
                d[Unescape(i < 0 ? part : part.Substring(0, i))] = i < 0 ? "" : Unescape(part.Substring(i + 1));
            }
            return d;
        }

        static string Unescape(string s) { try { return Uri.UnescapeDataString(s); } catch (UriFormatException) { return s; } }

        public static async Task<JsonNode> Body(HttpContext ctx)
        {
            var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); } catch (JsonException) { return null; }
        }

        static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        /// <summary>Always JSON, even for errors (the app cannot parse anything else).</summary>
        public static IResult J(object o, int code = 200) => Results.Json(o, Plain, statusCode: code);
        public static IResult Html(string title, string body) =>
            Results.Content($"<!DOCTYPE html><html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>", "text/html");
        public static string Str(this JsonNode n, string key) => n?[key] is JsonValue v && v.TryGetValue<string>(out var s) ? s : n?[key]?.ToString();
    }
}
