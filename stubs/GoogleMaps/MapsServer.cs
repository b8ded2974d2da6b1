// Replaces Google's Places Text Search, Geocoding and Place Photo web services, not those services themselves: a small
// server on this machine that answers the three requests the scripts build, from the invented places in places.json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GoogleMaps
{
    public static class MapsServer
    {
        private const int PageSize = 20;

        /// <summary>Starts the server on a loopback URL such as http://127.0.0.1:0 (port 0 takes a free port) and returns the base URL it listens on.</summary>
        public static string Start(string url)
        {
            List<JsonNode> places = JsonNode.Parse(Resource("places.json"))["results"].AsArray().ToList();
            var png = new MemoryStream();
            Resource("blank.png").CopyTo(png);
            byte[] blank = png.ToArray();
            var pages = new ConcurrentDictionary<string, List<JsonNode>>();

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            WebApplication app = builder.Build();

            // The key and radius parameters are ignored, so any key is accepted, whereas Google's
            // service answers REQUEST_DENIED for an invalid key.
            app.MapGet("/maps/api/place/textsearch/json", (HttpRequest request) =>
            {
                string token = request.Query["pagetoken"];
                List<JsonNode> found;
                if (!string.IsNullOrEmpty(token))
                {
                    // A next_page_token works here at once, while Google's service rejects a fresh
                    // one as INVALID_REQUEST for a short time.
                    if (!pages.TryGetValue(token, out found)) return Json(Answer("INVALID_REQUEST", new JsonArray()));
                }
                else
                {
                    string[] words = Words(request.Query["query"]).Select(w => w.Length > 1 && w.EndsWith('s') ? w[..^1] : w).ToArray();
                    double[] at = request.Query["location"].ToString().Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                    found = places.Where(p => words.All(Text(p, "name", "types", "formatted_address").Contains))
                                  .OrderBy(p => Distance(at, p["geometry"]["location"])).ToList();
                }
                JsonObject answer = Answer(found.Count > 0 ? "OK" : "ZERO_RESULTS", new JsonArray(found.Take(PageSize).Select(p => p.DeepClone()).ToArray()));
                if (found.Count > PageSize)
                {
                    string next = Guid.NewGuid().ToString("N");
                    pages[next] = found.Skip(PageSize).ToList();
                    answer["next_page_token"] = next;
                }
                return Json(answer);
            });

            app.MapGet("/maps/api/geocode/json", (HttpRequest request) =>
            {
                string[] words = Words(request.Query["address"]);
                JsonNode[] found = places.Where(p => words.All(Text(p, "formatted_address").Contains))
                    .Select(p => (JsonNode)new JsonObject { ["formatted_address"] = p["formatted_address"].DeepClone(), ["geometry"] = p["geometry"].DeepClone() })
                    .ToArray();
                return Json(Answer(found.Length > 0 ? "OK" : "ZERO_RESULTS", new JsonArray(found)));
            });

            app.MapGet("/maps/api/place/photo", (HttpRequest request) =>
            {
                string reference = request.Query["photoreference"];
                bool known = !string.IsNullOrEmpty(reference) && places.Any(p => (string)p["photos"]?[0]?["photo_reference"] == reference);
                // Google's Place Photo service answers with a redirect to the image; here every
                // known reference gets the same blank PNG bytes directly.
                return known ? Results.Bytes(blank, "image/png") : Results.BadRequest();
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        private static Stream Resource(string name) => typeof(MapsServer).Assembly.GetManifestResourceStream(name);

        private static JsonObject Answer(string status, JsonArray results) => new JsonObject { ["status"] = status, ["results"] = results };

        private static IResult Json(JsonObject answer) => Results.Content(answer.ToJsonString(), "application/json");

        private static string[] Words(string text) =>
            (text ?? "").ToLowerInvariant().Split(new[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The named fields of a place, lower case; an array field gives all its items.</summary>
        private static string Text(JsonNode place, params string[] fields) =>
            string.Join(" ", fields.Select(f => place[f] is JsonArray items ? string.Join(" ", items.Select(i => (string)i)) : (string)place[f])).ToLowerInvariant();

        /// <summary>An equirectangular distance, enough to order places by nearness.</summary>
        private static double Distance(double[] at, JsonNode location)
        {
            double dLat = (double)location["lat"] - at[0];
            double dLng = ((double)location["lng"] - at[1]) * Math.Cos(at[0] * Math.PI / 180);
            return dLat * dLat + dLng * dLng;
        }
    }
}
