// Stand-in for the servers the app calls, in one process: the app's own backend (route cache and
// calculations per device, kept in memory), Google Directions (a straight route, no road network)
// and Algolia Places (a short list of towns). Listens on http://127.0.0.1:5080 unless told.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class StubServer
{
    const int calculosForNewDevice = 5;
    static readonly (string name, double lat, double lng)[] towns =
    {
        ("Arica", -18.4783, -70.3126), ("La Serena", -29.9027, -71.2519), ("Valparaíso", -33.0472, -71.6127),
        ("Santiago", -33.4489, -70.6693), ("Rancagua", -34.1708, -70.7444), ("Concepción", -36.8201, -73.0444),
        ("Temuco", -38.7359, -72.5904), ("Puerto Montt", -41.4689, -72.9411), ("Punta Arenas", -53.1638, -70.9171),
    };

    public static void Main(string[] args) => Create(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").Run();

    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var cache = new ConcurrentDictionary<string, string>();
        var calculos = new ConcurrentDictionary<string, int>();

        app.MapPost("/cache/select", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            return cache.GetValueOrDefault(form["query_id"] + "|" + form["avoid_tools"], string.Empty);
        });
        app.MapPost("/cache/insert", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            cache[form["query_id"] + "|" + form["avoid_tools"]] = form["query"];
            return string.Empty;
        });
        app.MapPost("/calculos/select", async (HttpRequest request) =>
            calculos.GetOrAdd((await request.ReadFormAsync())["id_user"], calculosForNewDevice).ToString());
        app.MapPost("/calculos/update", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            int change = form["type"] == "add" ? int.Parse(form["value"]) : -1;
            return calculos.AddOrUpdate(form["id_user"], calculosForNewDevice + change, (_, count) => count + change).ToString();
        });
        // Reads only origin and destination, as "lat,lng". Other parameters, key and mode
        // included, are ignored, and a place name is not geocoded as Google would geocode it.
        app.MapGet("/maps/api/directions/json", (HttpRequest request) => Directions(request.Query["origin"], request.Query["destination"]));
        app.MapPost("/1/places/query", async (HttpRequest request) =>
        {
            string query = (await JsonDocument.ParseAsync(request.Body)).RootElement.GetProperty("query").GetString();
            // Matches by substring against the nine fixed towns only, where Algolia Places
            // searches its own index of places.
            var hits = towns.Where(town => town.name.Contains(query, StringComparison.OrdinalIgnoreCase))
                .Select(town => new { town.name, town.lat, town.lng }).ToList();
            return new { hits, nbHits = hits.Count };
        });
        return app;
    }

    /// <summary>Points evenly spaced from origin to destination, one segment per 0.0001 degrees.</summary>
    static object Directions(string origin, string destination)
    {
        if (!TryRead(origin, out var a) || !TryRead(destination, out var b))
        {
            return new { status = "NOT_FOUND", routes = Array.Empty<object>() };
        }
        int n = Math.Max(1, (int)Math.Ceiling(Math.Round(Math.Max(Math.Abs(b.lat - a.lat), Math.Abs(b.lng - a.lng)) / 0.0001, 6)));
        var points = Enumerable.Range(0, n + 1)
            .Select(k => (lat: a.lat + (double)k / n * (b.lat - a.lat), lng: a.lng + (double)k / n * (b.lng - a.lng))).ToList();
        string polyline = Encode(points);
        double meters = Distance(a, b);
        return new
        {
            status = "OK",
            routes = new[]
            {
                new
                {
                    bounds = new
                    {
                        northeast = new { lat = points.Max(p => p.lat), lng = points.Max(p => p.lng) },
                        southwest = new { lat = points.Min(p => p.lat), lng = points.Min(p => p.lng) },
                    },
                    overview_polyline = new { points = polyline },
                    legs = new[]
                    {
                        new
                        {
                            // Straight-line great-circle distance, with the duration at a steady
                            // 80 km/h (80 / 3.6 m/s), where Google measures along roads.
                            distance = new { value = (int)Math.Round(meters) },
                            duration = new { value = (int)Math.Round(meters / (80 / 3.6)) },
                            steps = new[] { new { polyline = new { points = polyline } } },
                        },
                    },
                },
            },
        };
    }

    static bool TryRead(string text, out (double lat, double lng) point)
    {
        string[] parts = (text ?? string.Empty).Split(',');
        point = default;
        return parts.Length == 2
            && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out point.lat)
            && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out point.lng)
            && double.IsFinite(point.lat) && double.IsFinite(point.lng);
    }

    static double Distance((double lat, double lng) a, (double lat, double lng) b)
    {
        double rad = Math.PI / 180;
        double h = Math.Pow(Math.Sin((b.lat - a.lat) * rad / 2), 2) + Math.Cos(a.lat * rad) * Math.Cos(b.lat * rad) * Math.Pow(Math.Sin((b.lng - a.lng) * rad / 2), 2);
        return 2 * 6371000 * Math.Asin(Math.Sqrt(h));
    }

    /// <summary>Google's encoded polyline: differences at 1e-5 degrees, in 5-bit chunks.</summary>
    static string Encode(List<(double lat, double lng)> points)
    {
        var text = new StringBuilder();
        int lastLat = 0, lastLng = 0;
        foreach (var (lat, lng) in points)
        {
            int latE5 = (int)Math.Round(lat * 1e5), lngE5 = (int)Math.Round(lng * 1e5);
            foreach (int delta in new[] { latE5 - lastLat, lngE5 - lastLng })
            {
                int value = delta < 0 ? ~(delta << 1) : delta << 1;
                for (; value >= 0x20; value >>= 5) text.Append((char)((0x20 | (value & 0x1f)) + 63));
                text.Append((char)(value + 63));
            }
            (lastLat, lastLng) = (latE5, lngE5);
        }
        return text.ToString();
    }
}
