/*
 * Reads and writes AppSettings as indented JSON at AppPaths.SettingsFilePath, creating the folder
 * first. Load never throws: a missing or unreadable file yields defaults, and those defaults are
 * written back, so the next start finds a valid file.
 */
using System.Text.Json;
using ApiChecker.Models;

namespace ApiChecker.Services;

public static class SettingsService
{
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    public static AppSettings Load()
    {
        AppPaths.EnsureCreated();
        var filePath = AppPaths.SettingsFilePath;
        if (!File.Exists(filePath))
        {
            var fallback = AppSettings.CreateDefault();
            Save(fallback);
            AppLogger.Info("Файл настроек не найден. Создан конфиг по умолчанию: " + filePath);
            return fallback;
        }

        try
        {
            var json = File.ReadAllText(filePath);
            var settings = JsonSerializer.Deserialize<AppSettings>(json, JsonOptions);
            // A file holding the JSON literal null also gives defaults here, but unlike the other
            // fallbacks these are not saved.
            if (settings is null)
                settings = AppSettings.CreateDefault();
            AppLogger.Info("Настройки загружены из файла: " + filePath);
            return settings;
        }
        catch (Exception ex)
        {
            AppLogger.Error("Не удалось загрузить настройки. Создан конфиг по умолчанию.", ex);
            var fallback = AppSettings.CreateDefault();
            // Saving here replaces the unreadable file with the defaults.
            Save(fallback);
            return fallback;
        }
    }

    public static void Save(AppSettings settings)
    {
        AppPaths.EnsureCreated();
        // Failures are logged and swallowed, so callers cannot tell whether the file was written.
        try
        {
            var json = JsonSerializer.Serialize(settings, JsonOptions);
            File.WriteAllText(AppPaths.SettingsFilePath, json);
            AppLogger.Info("Настройки сохранены в файл: " + AppPaths.SettingsFilePath);
        }
        catch (Exception ex)
        {
            AppLogger.Error("Не удалось сохранить настройки.", ex);
        }
    }
}
