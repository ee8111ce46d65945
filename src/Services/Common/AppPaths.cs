namespace ApiChecker.Services;

/// <summary>
/// Пути к файлам приложения в %AppData% (%APPDATA% на Windows).
/// </summary>
public static class AppPaths
{
    public const string AppFolderName = "APIChecker";
    public const string CurrentLogFileName = "log-apicheck.log";
    public const string SettingsFileName = "settings.json";

    /// <summary>
    /// Resolved once at type initialization, so every path below stays fixed for the process
    /// lifetime.
    /// </summary>
    public static string AppDataDirectory { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        AppFolderName);

    public static string LogsDirectory { get; } = Path.Combine(AppDataDirectory, "logs");

    public static string SettingsFilePath { get; } = Path.Combine(AppDataDirectory, SettingsFileName);

    /// <summary>
    /// Путь к активному журналу текущего запуска.
    /// </summary>
    public static string CurrentLogFilePath { get; } = Path.Combine(LogsDirectory, CurrentLogFileName);

    /// <summary>
    /// CreateDirectory does nothing for existing folders, so calling this more than once is
    /// harmless.
    /// </summary>
    public static void EnsureCreated()
    {
        Directory.CreateDirectory(AppDataDirectory);
        Directory.CreateDirectory(LogsDirectory);
    }
}
