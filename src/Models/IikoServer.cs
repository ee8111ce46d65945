/*
 * Defines the fixed list of selectable servers, each with a display name, base URL and platform.
 * The first entry supplies the default server in AppSettings. SupportsAuthV2 is true only for the
 * IikoCloud platform.
 */
namespace ApiChecker.Models;

public sealed class IikoServer
{
    public static IReadOnlyList<IikoServer> All { get; } =
    [
        new()
        {
            Name = "iikoCloud API",
            BaseUrl = "https://api-ru.iiko.services",
            Platform = ApiPlatform.IikoCloud
        },
        new()
        {
            Name = "SyrveLive API",
            BaseUrl = "https://api-eu.syrve.live",
            Platform = ApiPlatform.SyrveLive
        }
    ];

    public required string Name { get; init; }
    public required string BaseUrl { get; init; }
    public required ApiPlatform Platform { get; init; }
    public bool SupportsAuthV2 => Platform == ApiPlatform.IikoCloud;

    public override string ToString() => $"Сервер: {Name}";
}
