using ApiChecker.Models;
using ApiChecker.Services;
using ApiChecker.ViewModels;
using Xunit;
using static ApiChecker.Tests.TestEnvironment;

namespace ApiChecker.Tests;

/// <summary>
/// The settings dialog's Save and Forget, and settings.json in the user's AppData.
/// </summary>
public class SettingsTests
{
    [Fact]
    public void SavedSettingsComeBackAndForgetEmptiesDeveloperDataInTheFile()
    {
        var viewModel = NewViewModel();
        var syrveLive = IikoServer.All.Single(server => server.Platform == ApiPlatform.SyrveLive);
        viewModel.SelectedServer = syrveLive;
        viewModel.Language = AppLanguage.German;
        viewModel.Theme = AppThemePreference.Dark;
        viewModel.AppId = "app-id";
        viewModel.ClientSecret = "client-secret";
        viewModel.SaveSettings();

        var reopened = new MainViewModel();

        Assert.Same(syrveLive, reopened.SelectedServer);
        Assert.Equal(AppLanguage.German, reopened.Language);
        Assert.Equal(AppLanguage.German, LocalizationService.CurrentLanguage);
        Assert.Equal(AppThemePreference.Dark, reopened.Theme);
        Assert.Equal("app-id", reopened.AppId);
        Assert.Equal("client-secret", reopened.ClientSecret);

        reopened.ClearDeveloperData();

        var saved = SettingsService.Load();
        Assert.Empty(saved.AppId);
        Assert.Empty(saved.ClientSecret);
        Assert.Equal(syrveLive.BaseUrl, saved.SelectedServerBaseUrl);
        Assert.Equal(AppLanguage.German, saved.Language);
    }

    [Fact]
    public void SettingsFileThatIsNotJsonLoadsAsDefaultsAndIsWrittenAnew()
    {
        AppPaths.EnsureCreated();
        File.WriteAllText(AppPaths.SettingsFilePath, "{ this is not json");

        var settings = SettingsService.Load();

        Assert.Equal(IikoServer.All[0].BaseUrl, settings.SelectedServerBaseUrl);
        Assert.Empty(settings.AppId);
        Assert.Equal(AppLanguage.System, settings.Language);
        Assert.Equal(AppThemePreference.System, settings.Theme);
        Assert.Contains("\"SelectedServerBaseUrl\"", File.ReadAllText(AppPaths.SettingsFilePath));
    }
}
