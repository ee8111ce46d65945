using System.Runtime.CompilerServices;
using System.Windows.Input;
using ApiChecker.Models;
using ApiChecker.Services;
using ApiChecker.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApiChecker.Tests;

/// <summary>
/// Settings and logs in a temporary AppData; the iikoCloud stand-in on a free loopback port, with
/// APICHECKER_API_URL pointing at it. Both are set before anything reads AppPaths.
/// </summary>
internal static class TestEnvironment
{
    public const string ApiLogin = "7c1f0e6a2b9d";
    public const string V2ApiKey = "3e8a5d2c9f41";
    public const string V2AppId = "stub-app-0001";
    public const string V2ClientSecret = "stub-secret-5f7a9c";
    public const string FirstOrganizationId = "0c490a15-e581-44c6-b4c3-f1a394e53d38";
    public const string PreviousSessionLine = "[INFO] The session before a quick restart.";

    public static string StubUrl { get; private set; } = string.Empty;

    [ModuleInitializer]
    internal static void Initialize()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("apichecker-tests-").FullName);
        AppPaths.EnsureCreated();
        // A quick restart: the last session's log is there and its archive name for this second is taken.
        File.WriteAllText(AppPaths.CurrentLogFilePath, PreviousSessionLine + "\n");
        foreach (var time in new[] { DateTime.Now, DateTime.Now.AddSeconds(1) })
        {
            File.WriteAllText(Path.Combine(AppPaths.LogsDirectory, $"log-apicheck-{time:yyyy-MM-dd-HH-mm-ss}.log"), string.Empty);
        }

        AppLogger.InitializeForNewSession();
        var stub = IikoCloudStub.Program.Start("--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning");
        StubUrl = stub.Urls.First();
        Environment.SetEnvironmentVariable("APICHECKER_API_URL", StubUrl);
    }

    /// <summary>
    /// A main view model as the window creates it, from default settings, with English texts.
    /// </summary>
    public static MainViewModel NewViewModel()
    {
        File.Delete(AppPaths.SettingsFilePath);
        var viewModel = new MainViewModel();
        LocalizationService.SetLanguage(AppLanguage.English);
        return viewModel;
    }

    /// <summary>
    /// Runs a command as a button does and waits until the view model is no longer busy.
    /// </summary>
    public static async Task RunAsync(MainViewModel viewModel, ICommand command, object? parameter = null)
    {
        command.Execute(parameter);
        for (var waited = 0; viewModel.IsBusy && waited < 30_000; waited += 20)
        {
            await Task.Delay(20);
        }

        Assert.False(viewModel.IsBusy);
    }

    public static CheckItemViewModel Check(MainViewModel viewModel, CheckKind kind) =>
        viewModel.Checks.Single(check => check.Kind == kind);

    public static string ReadLog()
    {
        using var stream = new FileStream(AppLogger.CurrentLogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        return new StreamReader(stream).ReadToEnd();
    }
}
