// Stand-in for the GPSS server (a game's server, not rebuilt): serves the app's search and upload
// calls on 127.0.0.1 from the records of pokemon.json, beside this program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GpssServer
{
    public class GpssServer
    {
        static readonly string[] Generations = { "1", "2", "3", "4", "5", "6", "7", "8", "LGPE" };

        readonly List<JObject> listed;
        // Uploads held pending approval: not listed.
        readonly List<JObject> pending = new List<JObject>();
        readonly HttpListener listener = new HttpListener();
        readonly Random random = new Random();

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8000;
            Start(port);
            Console.WriteLine($"GPSS server stand-in on http://127.0.0.1:{port}/");
            Task.Delay(-1).Wait();
        }

        /// <summary>
        /// Starts serving on 127.0.0.1:port; stopping the returned listener stops the server.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var server = new GpssServer();
            server.listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.listener.Start();
            Task.Run(server.Serve);
            return server.listener;
        }

        GpssServer()
        {
            listed = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "pokemon.json"))).Cast<JObject>().ToList();
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                var (status, answer) = Answer(context.Request);
                var body = System.Text.Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        (int, JObject) Answer(HttpListenerRequest request)
        {
            var input = new MemoryStream();
            request.InputStream.CopyTo(input);
            lock (listed)
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/gpss/search/pokemon":
                        return (200, Search(JObject.Parse(System.Text.Encoding.UTF8.GetString(input.ToArray())),
                            int.Parse(request.QueryString["page"] ?? "1"), int.Parse(request.QueryString["amount"] ?? "30")));
                    case "/gpss/upload/pokemon":
                        return Upload(input.ToArray(), request.Headers["generation"]);
                    default:
                        return (404, new JObject { ["error"] = "Not found" });
                }
            }
        }

        JObject Search(JObject search, int page, int amount)
        {
            var generations = search["generations"].Values<string>().ToList();
            var query = (string)search["query"] ?? "";
            IEnumerable<JObject> found = listed.Where(r => generations.Contains((string)r["generation"])
                && (!(bool)search["legal_only"] || (bool)r["legal"])
                && new[] { r["pokemon"]["nickname"], r["pokemon"]["species"], r["pokemon"]["ot"] }
                    .Any(text => ((string)text).IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0));

            Func<JObject, JToken> key = (string)search["sort_field"] switch
            {
                "popularity" => r => r["download_count"],
                "legality" => r => r["legal"],
                _ => r => r["uploaded"],
            };
            var comparer = Comparer<JToken>.Create((a, b) => ((IComparable)((JValue)a).Value).CompareTo(((JValue)b).Value));
            var sorted = ((bool)search["sort_direction"] ? found.OrderByDescending(key, comparer) : found.OrderBy(key, comparer)).ToList();

            return new JObject
            {
                ["page"] = page,
                ["pages"] = Math.Max(1, (sorted.Count + amount - 1) / amount),
                ["total"] = sorted.Count,
                ["pokemon"] = new JArray(sorted.Skip((page - 1) * amount).Take(amount)),
            };
        }

        (int, JObject) Upload(byte[] data, string generation)
        {
            if (data.Length == 0 || !Generations.Contains(generation))
                return (400, new JObject { ["error"] = data.Length == 0 ? "No pokemon was sent" : "Unknown generation" });

            var base64 = Convert.ToBase64String(data);
            var held = listed.Concat(pending).FirstOrDefault(r => (string)r["base_64"] == base64);
            if (held == null)
            {
                held = new JObject { ["code"] = random.Next(1000000000, int.MaxValue).ToString(), ["generation"] = generation, ["base_64"] = base64 };
                pending.Add(held);
            }
            return (201, new JObject { ["approved"] = listed.Contains(held), ["code"] = held["code"] });
        }
    }
}
