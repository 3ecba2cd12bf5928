// Stands in for the app's servers, which can't be had here: the registration/consent API
// (BaseUrl = api/, BaseUrlV3 = api/v3/), the emergency position proxies (proxy1/, proxy2/), the
// defibrillator feed (data/), the help-resource source (api/h113_resources.php) and the info pages (info/).
// See README.md for the settings and the state-inspection endpoints.
using System.Globalization;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Priralin.Server;

public static class ServerApp
{
    public const string DefaultUrl = "http://localhost:5113";
    public const string DefaultChecksumSalt = "CHECKSUM_SALT_PLACEHOLDER";
    public const string DefaultProxies = "proxy1,proxy2";

    /// <summary>
    /// Builds the server; settings come from the arguments (e.g. "--Server:Url=http://127.0.0.1:0"),
    /// environment variables (Server__Url, ASPNETCORE_URLS) or appsettings.json. "urls" wins over
    /// Server:Url.
    /// </summary>
    public static WebApplication Create(params string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

        var settings = builder.Configuration.GetSection("Server");
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls(settings["Url"] ?? DefaultUrl);
        }

        var salt = settings["ChecksumSalt"] ?? DefaultChecksumSalt;
        var proxies = SplitList(settings["Proxies"] ?? DefaultProxies);
        var failingProxies = SplitList(settings["FailingProxies"]);
        var dataDirectory = settings["DataDirectory"] ?? Path.Combine(AppContext.BaseDirectory, "data");

        builder.Services.AddSingleton<ServerState>();
        var app = builder.Build();
        var log = app.Services.GetRequiredService<ILoggerFactory>().CreateLogger("Priralin.Server");

        // Registration of the phone number after verification.
        app.MapGet("/api/h113_registertelefon.php", (HttpRequest request, ServerState state) =>
        {
            if (Query(request, "action") != "reg")
            {
                return Failure("Unknown action");
            }

            var phone = Query(request, "phonenumber");
            if (!IsPhone(phone))
            {
                return Failure("Invalid phone number");
            }

            var consented = state.Register(new PhoneRegistration(phone!, Query(request, "language"),
                Query(request, "device"), Query(request, "manufacturer"), Query(request, "version"),
                Query(request, "platform"), Query(request, "appversion"), Query(request, "latitude"),
                Query(request, "longitude"), DateTime.UtcNow));
            log.LogInformation("Registered phone {Phone} (SMS consent: {Consented})", phone, consented);

            // consentstatus 1 = the number already has consent, so the app need not ask (NA).
            return Results.Json(new
            {
                success = true,
                result = true,
                error_message = (string?)null,
                consentstatus = consented ? 1 : 0
            });
        });

        // SMS and e-mail notice consent: action=reg turns it on, action=avreg turns it off.
        app.MapGet("/api/h113_register.php", (HttpRequest request, ServerState state) =>
        {
            var action = Query(request, "action");
            if (action is not ("reg" or "avreg"))
            {
                return Failure("Unknown action");
            }

            var phone = NullIfEmpty(Query(request, "mobil"));
            var email = NullIfEmpty(Query(request, "epost"));
            if (phone == null && email == null)
            {
                return Failure("Missing mobil and epost");
            }

            if (phone != null && !IsPhone(phone))
            {
                return Failure("Invalid phone number");
            }

            if (email != null && !MailAddress.TryCreate(email, out _))
            {
                return Failure("Invalid e-mail address");
            }

            var on = action == "reg";
            state.SetConsent(phone, email, on);
            log.LogInformation("Consent {State} for phone {Phone}, e-mail {Email}", on ? "on" : "off", phone, email);

            return Results.Json(new
            {
                success = true,
                result = true,
                error_message = (string?)null,
                epost_on = on && email != null,
                mob_on = on && phone != null,
                epost_off = !on && email != null,
                mob_off = !on && phone != null
            });
        });

        // Sends the verification SMS after checking the checksum the app computes.
        app.MapGet("/api/v3/h113_v3_unlock.php", (HttpRequest request, ServerState state) =>
        {
            if (Query(request, "action") != "unlock")
            {
                return Results.Text("Error: unknown action");
            }

            var phone = Query(request, "phonenumber") ?? "";
            var message = Query(request, "message") ?? "";
            if (phone.Length == 0)
            {
                return Results.Text("Error: missing phonenumber");
            }

            var expected = Checksum(phone + message + Query(request, "latitude") + Query(request, "longitude") +
                                    Query(request, "deviceid"), salt);
            if (!string.Equals(expected, Query(request, "checksum"), StringComparison.OrdinalIgnoreCase))
            {
                return Results.Text("Error: invalid checksum");
            }

            // Nothing is sent from here: the message only goes into the in-memory outbox, which
            // /sms/outbox reads back, whereas the real server passes it to an SMS gateway.
            var sms = state.AddSms(phone, message);
            log.LogInformation("SMS #{Id} sent to {Phone}: {Message}", sms.Id, sms.To, sms.Message);
            return Results.Text("Message sent");
        });

        // Emergency position proxies; a proxy listed in Server:FailingProxies answers 503, any
        // other unknown base path 404.
        app.MapGet("/{proxy}/sendNRDB.php", (string proxy, HttpRequest request, ServerState state) =>
        {
            if (!proxies.Contains(proxy))
            {
                return Results.NotFound();
            }

            if (failingProxies.Contains(proxy))
            {
                return Results.Text("Proxy unavailable", statusCode: StatusCodes.Status503ServiceUnavailable);
            }

            if (Query(request, "op") != "sendPosition")
            {
                return Results.Text("Error: unknown op");
            }

            var coordinate = (Query(request, "coordinate") ?? "").Split(',');
            if (coordinate.Length != 2 || !TryUnscramble(coordinate[0], out var lat) ||
                !TryUnscramble(coordinate[1], out var lon))
            {
                return Results.Text("Error: invalid coordinate");
            }

            if (!int.TryParse(Query(request, "emergencyType"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var type))
            {
                return Results.Text("Error: invalid emergencyType");
            }

            if (!double.TryParse(Query(request, "accuracy"), NumberStyles.Float, CultureInfo.InvariantCulture, out var accuracy))
            {
                return Results.Text("Error: invalid accuracy");
            }

            int.TryParse(Query(request, "teller"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var attempt);
            var position = state.AddPosition(id => new ReceivedPosition(id, proxy, Query(request, "phonenumber") ?? "",
                lat, lon, type, accuracy, Query(request, "message"), Query(request, "os"), Query(request, "versjon"),
                attempt, DateTime.UtcNow));
            log.LogInformation(
                "Position #{Id} via {Proxy} (attempt {Attempt}): {Lat},{Lon} accuracy {Accuracy} m, type {Type:00}, phone {Phone}",
                position.Id, proxy, attempt, lat.ToString(CultureInfo.InvariantCulture),
                lon.ToString(CultureInfo.InvariantCulture), accuracy, type, position.Phone);
            return Results.Text("ok");
        });

        // Defibrillator feed, from data/defibrillators.json.
        app.MapGet("/data/h113_hjertestarter.json", () =>
        {
            try
            {
                var sites = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDirectory, "defibrillators.json")))!.AsArray();
                return Results.Json(new
                {
                    success = true,
                    error_message = "",
                    error_message_en = "",
                    disablewarningsnet = false,
                    hjerte = sites
                });
            }
            catch (Exception e)
            {
                log.LogError(e, "Failed to read the defibrillator data");
                return Results.Json(new
                {
                    success = false,
                    error_message = "Kunne ikke hente hjertestartere",
                    error_message_en = "Could not load defibrillators",
                    disablewarningsnet = false,
                    hjerte = Array.Empty<object>()
                });
            }
        });

        // Help resources per language, from data/resources.json ({ "nb": Resources, "en": Resources }).
        // "no" and "nn" get "nb"; any other language without its own entry gets "en".
        app.MapGet("/api/h113_resources.php", (HttpRequest request) =>
        {
            var all = JsonNode.Parse(File.ReadAllText(Path.Combine(dataDirectory, "resources.json")))!.AsObject();
            var language = (Query(request, "language") ?? "").ToLowerInvariant();
            if (!all.ContainsKey(language))
            {
                language = language is "no" or "nn" ? "nb" : "en";
            }

            return Results.Json(all[language]);
        });

        // Info pages the app opens in its web view (UrlUtil), from data/info/{language}/{page}.html.
        app.MapGet("/info/{language}/{page}.html", (string language, string page) =>
        {
            var file = Path.Combine(dataDirectory, "info", language, page + ".html");
            return Regex.IsMatch(language + page, "^[a-z-]+$") && File.Exists(file)
                ? Results.Text(File.ReadAllText(file), "text/html; charset=utf-8")
                : Results.NotFound();
        });

        // State inspection for the phone runner and the tests.
        app.MapGet("/sms/outbox", (ServerState state, string? phone, int? after) =>
            state.Outbox.Where(e => (phone == null || e.To == phone) && e.Id > (after ?? 0)));
        app.MapGet("/positions", (ServerState state) => state.Positions);
        app.MapGet("/registrations", (ServerState state) => state.Registrations);
        app.MapGet("/consents", (ServerState state) => state.Consents);

        return app;
    }

    /// <summary>
    /// The reverse of Priralin.Core.Api.ApiEncoder.ScrambleNumber: every digit d was sent as 9-d.
    /// </summary>
    public static bool TryUnscramble(string text, out double value)
    {
        var chars = text.ToCharArray();
        for (var i = 0; i < chars.Length; i++)
        {
            if (char.IsAsciiDigit(chars[i]))
            {
                chars[i] = (char)('9' - chars[i] + '0');
            }
        }

        return double.TryParse(new string(chars), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// The app's checksum: lowercase hex SHA-256 of the data followed by the salt.
    /// </summary>
    public static string Checksum(string data, string salt) =>
        Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(data + salt)));

    private static IResult Failure(string message) =>
        Results.Json(new { success = false, result = false, error_message = message });

    private static string? Query(HttpRequest request, string key) =>
        request.Query.TryGetValue(key, out var value) ? value.ToString() : null;

    private static string? NullIfEmpty(string? value) => string.IsNullOrEmpty(value) ? null : value;

    private static bool IsPhone(string? value) => value != null && Regex.IsMatch(value, @"^\+?[0-9 ]{3,20}$");

    private static string[] SplitList(string? value) =>
        (value ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
