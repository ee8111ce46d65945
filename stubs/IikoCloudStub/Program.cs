// Stand-in for the iikoCloud / Syrve Live API, to run API Checker and its tests where those servers
// can't be reached. It serves the endpoints that the ten checks call, in iiko's shapes, from data.json:
// tokens are issued and checked for real, and every list holds only the organizations asked for.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace IikoCloudStub;

/// <summary>
/// Start loads data.json once from the app's base directory and keeps the issued tokens in memory,
/// so both are shared by every request until the process ends, and tokens never lapse while it
/// runs. The two token routes are mapped outside the /api group, so they skip its bearer filter,
/// while every other route goes through it. Each reply deep-clones the nodes it takes from the
/// loaded data, so no response is attached to that data or changes it, and Answer and Error stamp
/// each reply with a fresh correlationId. Start returns once the server is listening, leaving the
/// caller to stop it.
/// </summary>
public static class Program
{
    public static void Main(string[] args) => Start(args).WaitForShutdown();

    /// <summary>
    /// Starts the stand-in (for example with "--urls", "http://127.0.0.1:5080") and returns the running app.
    /// </summary>
    public static WebApplication Start(params string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!.AsObject();
        var tokens = new ConcurrentDictionary<string, bool>();

        IResult IssueToken()
        {
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            tokens[token] = true;
            return Answer(new JsonObject { ["token"] = token });
        }

        app.MapPost("/api/1/access_token", (JsonObject body) =>
            data["apiLogins"]!.AsArray().Any(login => (string?)login == (string?)body["apiLogin"])
                ? IssueToken()
                : Error(StatusCodes.Status401Unauthorized, "Login is not authorized"));

        app.MapPost("/api/2/access_token", (JsonObject body) =>
            new[] { "apiKey", "appId", "clientSecret" }.All(key => (string?)data["v2Credential"]![key] == (string?)body[key])
                ? IssueToken()
                : Error(StatusCodes.Status401Unauthorized, "Credentials are not authorized"));

        var api = app.MapGroup("/api").AddEndpointFilter(async (context, next) =>
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.Ordinal) && tokens.ContainsKey(header[7..])
                ? await next(context)
                : Error(StatusCodes.Status401Unauthorized, "Token is missing or unknown");
        });

        api.MapPost("/1/organizations", (JsonObject body) =>
        {
            var ids = OrganizationIds(body);
            var organizations = data["organizations"]!.AsArray()
                .Where(organization => ids.Length == 0 || ids.Contains((string?)organization!["id"]));
            return Answer(new JsonObject { ["organizations"] = Copy(organizations) });
        });

        JsonArray ByOrganization(string key, string[] ids) => Copy(ids
            .Where(id => data[key]![id] is not null)
            .Select(id => new JsonObject { ["organizationId"] = id, ["items"] = data[key]![id]!.DeepClone() }));

        api.MapPost("/1/terminal_groups", (JsonObject body) =>
            Answer(new JsonObject { ["terminalGroups"] = ByOrganization("terminalGroups", OrganizationIds(body)) }));
        api.MapPost("/1/deliveries/order_types", (JsonObject body) =>
            Answer(new JsonObject { ["orderTypes"] = ByOrganization("orderTypes", OrganizationIds(body)) }));
        api.MapPost("/1/discounts", (JsonObject body) =>
            Answer(new JsonObject { ["discounts"] = ByOrganization("discounts", OrganizationIds(body)) }));
        api.MapPost("/1/stop_lists", (JsonObject body) =>
            Answer(new JsonObject { ["terminalGroupStopLists"] = ByOrganization("stopLists", OrganizationIds(body)) }));
        api.MapPost("/1/payment_types", (JsonObject body) =>
            Answer(new JsonObject
            {
                ["paymentTypes"] = Copy(OrganizationIds(body).SelectMany(id => data["paymentTypes"]![id]?.AsArray() ?? []))
            }));

        api.MapPost("/1/nomenclature", (JsonObject body) =>
            data["nomenclature"]![(string?)body["organizationId"] ?? string.Empty] is JsonObject nomenclature
                ? Answer(nomenclature.DeepClone().AsObject())
                : Error(StatusCodes.Status400BadRequest, "Organization is missing or unknown"));

        api.MapPost("/2/menu", () => Answer(new JsonObject
        {
            ["externalMenus"] = Copy(data["externalMenus"]!.AsArray()
                .Select(menu => new JsonObject { ["id"] = menu!["id"]!.DeepClone(), ["name"] = menu["name"]!.DeepClone() })),
            ["priceCategories"] = data["priceCategories"]!.DeepClone()
        }));

        api.MapPost("/2/menu/by_id", (JsonObject body) =>
        {
            var menu = data["externalMenus"]!.AsArray().FirstOrDefault(m => (string?)m!["id"] == (string?)body["externalMenuId"]);
            if (menu is null)
                return Error(StatusCodes.Status400BadRequest, "External menu is missing or unknown");

            var ids = OrganizationIds(body);
            var priceCategoryId = (string?)body["priceCategoryId"] ?? string.Empty;
            var categories = menu["itemCategories"]!.AsArray().Select(category => new JsonObject
            {
                ["id"] = category!["id"]!.DeepClone(),
                ["name"] = category["name"]!.DeepClone(),
                ["items"] = Copy(category["items"]!.AsArray().Select(item =>
                {
                    var price = (item!["priceCategoryPrices"]![priceCategoryId] ?? item["price"])!.GetValue<decimal>();
                    var prices = ids.Select(id => new JsonObject { ["organizationId"] = id, ["price"] = price });
                    return new JsonObject
                    {
                        ["itemId"] = item["itemId"]!.DeepClone(),
                        ["name"] = item["name"]!.DeepClone(),
                        ["itemSizes"] = new JsonArray(new JsonObject { ["prices"] = Copy(prices) })
                    };
                }))
            });
            return Answer(new JsonObject
            {
                ["id"] = menu["id"]!.DeepClone(),
                ["name"] = menu["name"]!.DeepClone(),
                ["description"] = menu["description"]!.DeepClone(),
                ["itemCategories"] = Copy(categories)
            });
        });

        app.Start();
        return app;
    }

    private static string[] OrganizationIds(JsonObject body) =>
        body["organizationIds"]?.AsArray().Select(id => (string?)id).OfType<string>().ToArray() ?? [];

    private static JsonArray Copy(IEnumerable<JsonNode?> nodes) => new(nodes.Select(node => node?.DeepClone()).ToArray());

    private static IResult Answer(JsonObject body)
    {
        body.Insert(0, "correlationId", Guid.NewGuid().ToString());
        return Results.Json(body);
    }

    private static IResult Error(int statusCode, string description) => Results.Json(new JsonObject
    {
        ["correlationId"] = Guid.NewGuid().ToString(),
        ["errorDescription"] = description,
        ["error"] = statusCode == StatusCodes.Status401Unauthorized ? "UNAUTHORIZED" : "BAD_REQUEST"
    }, statusCode: statusCode);
}
