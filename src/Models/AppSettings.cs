/*
 * User settings whose defaults are the first listed server's base URL, empty credentials, and the
 * zero value of both enums.
 */
namespace ApiChecker.Models;

public sealed class AppSettings
{
    public static AppSettings CreateDefault()
    {
        return new AppSettings();
    }

    public string SelectedServerBaseUrl { get; set; } = IikoServer.All[0].BaseUrl;
    public string AppId { get; set; } = string.Empty;
    public string ClientSecret { get; set; } = string.Empty;
    public AppLanguage Language { get; set; }
    public AppThemePreference Theme { get; set; }
}
