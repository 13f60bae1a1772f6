// Stand-in for the backend the app calls: an HTTP server on 127.0.0.1 answering the catalogue's public API, sign-in and billing (always unpaid), the ping and the update manifest from in-memory state seeded from seed/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class App
    {
        /// <summary>
        /// Listens on 127.0.0.1 at the port given as first argument, else 5080, until stopped. The app reaches it
        /// with STUDIO_HOST_MAP='*=http://127.0.0.1:5080'.
        /// </summary>
        public static void Main(string[] args)
        {
            using var app = Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
            Console.WriteLine("Server stand-in listening on " + string.Join(", ", app.Urls));
            app.WaitForShutdown();
        }

        /// <summary>
        /// Starts the server on 127.0.0.1:port with a fresh catalogue and accounts; disposing it stops it. Its log (the
        /// one-time sign-in codes) goes to log, else to the console.
        /// </summary>
        public static WebApplication Start(int port, TextWriter log = null)
        {
            log = TextWriter.Synchronized(log ?? Console.Out);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            var app = builder.Build();
            var catalogue = new Catalogue(Path.Combine(AppContext.BaseDirectory, "seed"));
            var accounts = new Accounts(Path.Combine(AppContext.BaseDirectory, "seed"));

            // The ping probe only needs an answer with a body.
            app.MapGet("/", () => "Server stand-in");

            // The update manifest and its package, sent at a download's pace so that progress shows and an abort can land.
            var update = new Update(Path.Combine(AppContext.BaseDirectory, "seed"));
            app.MapGet("/beldevik-ar/version.json", () => Results.Text(update.Manifest.ToJsonString(), "application/json"));
            app.MapGet("/beldevik-ar/{file}", (string file, HttpContext context) => file == update.FileName ? update.Send(context) : Task.FromResult(Results.NotFound()));

            var api = app.MapGroup("/api");
            api.MapGet("/item/public/{id}", (string id) => catalogue.Item(id, false) is JsonObject item ? Envelope(item) : NotFound(id));
            api.MapGet("/item/publicrecursive/{id}", (string id) => catalogue.Item(id, true) is JsonObject item ? Envelope(item) : NotFound(id));
            api.MapGet("/item/publicdownload/{id}", (string id) =>
                catalogue.Files.TryGetValue(id, out var data) ? Results.Bytes(data, (string)catalogue.Items[id]["mimeType"]) : NotFound(id));
            api.MapGet("/item/publicthumbnail/{size:int}/{id}", (int size, string id) =>
                catalogue.Thumbnails.TryGetValue(id, out var dataUrl) ? Envelope(dataUrl) : NotFound(id));
            api.MapPost("/item/publicquery", async (HttpRequest request) => Envelope(catalogue.Query((await JsonNode.ParseAsync(request.Body)).AsObject())));
            api.MapGet("/client/publiccategories/{client}", (string client) => Envelope(catalogue.OfClient("categories", client)));
            api.MapGet("/license/publiclist/{client}", (string client) => Envelope(catalogue.OfClient("licenses", client)));

            // Sign-in: the password makes a one-time code, written to the log as if mailed; the code gives the token.
            api.MapPost("/auth/login2fa", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (!accounts.PasswordMatches((string)body["account"], (string)body["password"]))
                {
                    return Envelope(null, "Wrong account or password", 401);
                }
                string code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                accounts.Codes[(string)body["account"]] = code;
                log.WriteLine($"Sign-in code for {body["account"]}: {code}");
                return Envelope("Confirmation code was sent");
            });
            api.MapPost("/auth/confirm2fa", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (!accounts.Codes.TryRemove(KeyValuePair.Create((string)body["account"], (string)body["code"] ?? "")))
                {
                    return Envelope(null, "Wrong confirmation code", 401);
                }
                string token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
                accounts.Tokens[token] = (string)body["account"];
                return Envelope(token);
            });
            api.MapPost("/auth/forgotpassword", async (HttpRequest request) =>
            {
                string account = (string)(await Body(request))["account"];
                log.WriteLine($"Password reset for {account}: " + (accounts.Users.ContainsKey(account ?? "") ? "link sent" : "no such account"));
                return Envelope("Reset link was sent");
            });
            api.MapPost("/auth/register", async (HttpRequest request) =>
            {
                var body = await Body(request);
                if (!accounts.Users.TryAdd((string)body["account"] ?? "", new JsonObject { ["account"] = (string)body["account"], ["name"] = (string)body["name"], ["password"] = (string)body["password"] }))
                {
                    return Envelope(null, "Account already exists", 409);
                }
                log.WriteLine($"Registered {body["account"]}");
                return Envelope("Registered " + body["account"]);
            });
            api.MapGet("/auth/me", (HttpRequest request) => accounts.SignedIn(request) is string account
                ? Envelope(new JsonObject { ["_id"] = account, ["name"] = (string)accounts.Users[account]["name"], ["account"] = account }) : Unauthorized());

            // Billing: what can be bought; nothing is ever bought or paid.
            api.MapGet("/purchasable", (HttpRequest request) => accounts.SignedIn(request) != null ? Envelope(accounts.Purchasables.DeepClone()) : Unauthorized());
            api.MapGet("/purchase", (HttpRequest request) => accounts.SignedIn(request) != null ? Envelope(new JsonArray()) : Unauthorized());
            api.MapPost("/payment/usercheckout", (HttpRequest request) =>
            {
                if (accounts.SignedIn(request) == null)
                {
                    return Unauthorized();
                }
                string id = "checkout-" + Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
                return Envelope(new JsonObject { ["id"] = id, ["url"] = $"{request.Scheme}://{request.Host}/checkout/{id}" });
            });
            app.MapGet("/checkout/{id}", (string id) => "Checkout stand-in: no payment is taken, the account stays unpaid.");

            app.Start();
            return app;
        }

        /// <summary>
        /// Every JSON answer: {"data", "error", "result"}; a non-empty error marks a failed call.
        /// </summary>
        internal static IResult Envelope(JsonNode data, string error = "", int status = 200)
        {
            var body = new JsonObject { ["data"] = data, ["error"] = error, ["result"] = error == "" ? "OK" : "Failed" };
            return Results.Text(body.ToJsonString(), "application/json", null, status);
        }

        static IResult NotFound(string id) => Envelope(null, "No item " + id, 404);

        static IResult Unauthorized() => Envelope(null, "Not signed in", 401);

        static async Task<JsonObject> Body(HttpRequest request) => (await JsonNode.ParseAsync(request.Body)).AsObject();
    }

    /// <summary>
    /// The accounts of accounts.json and those registered since, the pending one-time codes (account to code), the
    /// tokens they gave (token to account), and the purchasables of accounts.json.
    /// </summary>
    sealed class Accounts
    {
        internal readonly ConcurrentDictionary<string, JsonObject> Users = new ConcurrentDictionary<string, JsonObject>();
        internal readonly ConcurrentDictionary<string, string> Codes = new ConcurrentDictionary<string, string>();
        internal readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();
        internal readonly JsonArray Purchasables;

        internal Accounts(string folder)
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "accounts.json"))).AsObject();
            foreach (JsonObject user in seed["accounts"].AsArray())
            {
                Users[(string)user["account"]] = user;
            }
            Purchasables = seed["purchasables"].AsArray();
        }

        internal bool PasswordMatches(string account, string password) =>
            account != null && Users.TryGetValue(account, out var user) && (string)user["password"] == password;

        /// <summary>
        /// The account whose token the request carries as "Authorization: Bearer token", else null.
        /// </summary>
        internal string SignedIn(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && Tokens.TryGetValue(header.Substring("Bearer ".Length), out var account) ? account : null;
        }
    }

    /// <summary>
    /// The newer version of seed/version.json; its package is 3 MiB of made-up bytes whose SHA-256 is the manifest's "hash".
    /// </summary>
    sealed class Update
    {
        internal readonly JsonObject Manifest;
        internal readonly string FileName;
        readonly byte[] _package = new byte[3 << 20];

        internal Update(string folder)
        {
            new Random(11).NextBytes(_package);
            Manifest = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "version.json"))).AsObject();
            Manifest["hash"] = Convert.ToHexStringLower(SHA256.HashData(_package));
            FileName = Path.GetFileName(new Uri((string)Manifest["url"]).AbsolutePath);
        }

        /// <summary>64 KiB every 100 ms, with its length announced first.</summary>
        internal async Task<IResult> Send(HttpContext context)
        {
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength = _package.Length;
            for (int sent = 0; sent < _package.Length && !context.RequestAborted.IsCancellationRequested; sent += 64 << 10)
            {
                await context.Response.Body.WriteAsync(_package.AsMemory(sent, Math.Min(64 << 10, _package.Length - sent)));
                await context.Response.Body.FlushAsync();
                await Task.Delay(100);
            }
            return Results.Empty;
        }
    }

    /// <summary>
    /// Items, categories and licences of catalogue.json. An item's "filename" names its file in the seed folder, whose
    /// size and SHA-256 become its filesize and hash; "createdDaysAgo" dates it back from today and "thumbnail" names
    /// the image served as its thumbnail. Items link others by id ("links": [{"to", "usage"}]).
    /// </summary>
    sealed class Catalogue
    {
        readonly JsonObject _seed;
        internal readonly Dictionary<string, JsonObject> Items = new Dictionary<string, JsonObject>();
        internal readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        internal readonly Dictionary<string, string> Thumbnails = new Dictionary<string, string>();

        internal Catalogue(string folder)
        {
            _seed = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "catalogue.json"))).AsObject();
            foreach (JsonObject item in _seed["items"].AsArray())
            {
                string id = (string)item["_id"];
                Items[id] = item;
                string created = DateTime.UtcNow.Date.AddDays(-(int)item["createdDaysAgo"]).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                item.Remove("createdDaysAgo");
                item["createdAt"] = created;
                item["updatedAt"] = created;
                if (item["filename"] is JsonNode file)
                {
                    var data = File.ReadAllBytes(Path.Combine(folder, (string)file));
                    Files[id] = data;
                    item["filesize"] = data.Length;
                    item["hash"] = Convert.ToHexStringLower(SHA256.HashData(data));
                }
                if (item["thumbnail"] is JsonNode thumbnail)
                {
                    item.Remove("thumbnail");
                    Thumbnails[id] = "data:image/png;base64," + Convert.ToBase64String(File.ReadAllBytes(Path.Combine(folder, (string)thumbnail)));
                }
            }
        }

        /// <summary>
        /// A copy of the item; recursive puts each linked item, recursively, inline as the link's "item".
        /// </summary>
        internal JsonObject Item(string id, bool recursive)
        {
            if (!Items.TryGetValue(id, out var item))
            {
                return null;
            }
            var copy = item.DeepClone().AsObject();
            foreach (JsonObject link in recursive ? (copy["links"] as JsonArray ?? new JsonArray()) : new JsonArray())
            {
                link["item"] = Item((string)link["to"], true);
            }
            return copy;
        }

        /// <summary>
        /// Items that pass every filter the body sets: client, types, all of tags, userAttributeTemplate.
        /// </summary>
        internal JsonArray Query(JsonObject filter)
        {
            string text(JsonNode node) => (string)node ?? "";
            string[] list(JsonNode node) => (node as JsonArray ?? new JsonArray()).Select(text).ToArray();
            bool matches(JsonObject item, string key) => text(filter[key]) == "" || text(filter[key]) == text(item[key]);
            var found = Items.Values.Where(item =>
                matches(item, "client") && matches(item, "userAttributeTemplate")
                && (list(filter["types"]).Length == 0 || list(filter["types"]).Contains(text(item["type"])))
                && list(filter["tags"]).All(list(item["tags"]).Contains));
            return new JsonArray(found.Select(item => item.DeepClone()).ToArray());
        }

        internal JsonArray OfClient(string key, string client)
        {
            return new JsonArray(_seed[key].AsArray().Where(entry => (string)entry["client"] == client).Select(entry => entry.DeepClone()).ToArray());
        }
    }
}
