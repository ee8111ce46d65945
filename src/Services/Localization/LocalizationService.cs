/*
 * Provides translated UI strings from in-memory tables keyed by language and then by string key.
 * The chosen language is static state: SetLanguage stores it and raises LanguageChanged so
 * listeners can fetch their texts again through T. Every T call resolves the language afresh,
 * reading the system's preferred language when the choice is System, and returns the key itself
 * when a text is missing. The option lists for the language and theme pickers are built through T,
 * so their titles come in whatever language is current when they are called.
 */
using ApiChecker.Models;

namespace ApiChecker.Services;

public static class LocalizationService
{
    /// <summary>
    /// Raised after every SetLanguage call, even when the language has not changed. It carries no
    /// arguments, so handlers read CurrentLanguage or call T.
    /// </summary>
    public static event Action? LanguageChanged;

    /// <summary>
    /// Starts as System, so until SetLanguage is called the texts follow the system language.
    /// </summary>
    private static AppLanguage _language = AppLanguage.System;
    public static AppLanguage CurrentLanguage => _language;

    public static void SetLanguage(AppLanguage language)
    {
        // The field is set before the event fires, so handlers already see the new language.
        _language = language;
        LanguageChanged?.Invoke();
        AppLogger.Info($"Язык интерфейса: {language}.");
    }

    /// <summary>
    /// Returns the text for the key in the resolved language. If that language has no table or the
    /// table lacks the key, the key comes back unchanged, so T("No.Such.Key") returns
    /// "No.Such.Key".
    /// </summary>
    public static string T(string key)
    {
        var language = ResolveLanguage();
        if (Strings.TryGetValue(language, out var table) && table.TryGetValue(key, out var value))
            return value;
        return key;
    }

    /// <summary>
    /// Six entries with System first. The titles are translated at call time, so a list built
    /// before a language change keeps its old titles until it is built again.
    /// </summary>
    public static IReadOnlyList<(AppLanguage Value, string Title)> GetLanguageOptions() =>
        new[]
        {
            (AppLanguage.System, T("Lang.System")),
            (AppLanguage.Russian, T("Lang.Russian")),
            (AppLanguage.Kazakh, T("Lang.Kazakh")),
            (AppLanguage.Ukrainian, T("Lang.Ukrainian")),
            (AppLanguage.English, T("Lang.English")),
            (AppLanguage.German, T("Lang.German"))
        };

    /// <summary>
    /// Three theme entries, translated at call time like the language options.
    /// </summary>
    public static IReadOnlyList<(AppThemePreference Value, string Title)> GetThemeOptions() =>
        new[]
        {
            (AppThemePreference.System, T("Theme.System")),
            (AppThemePreference.Light, T("Theme.Light")),
            (AppThemePreference.Dark, T("Theme.Dark"))
        };

    /// <summary>
    /// An explicit choice passes straight through. For System, the first of the app's preferred
    /// languages is matched by prefix, so "ru-RU" gives Russian, "uk-UA" gives Ukrainian, and
    /// "fr-FR" gives English.
    /// </summary>
    private static AppLanguage ResolveLanguage()
    {
        if (_language != AppLanguage.System)
            return _language;

        // With no preferred languages, "en" is used and lands in the English branch.
        var systemLanguage = Windows.Globalization.ApplicationLanguages.Languages
            .FirstOrDefault() ?? "en";
        // Prefix checks ignore case, so "RU" and "ru-KZ" both resolve to Russian.
        if (systemLanguage.StartsWith("ru", StringComparison.OrdinalIgnoreCase))
            return AppLanguage.Russian;
        if (systemLanguage.StartsWith("kk", StringComparison.OrdinalIgnoreCase))
            return AppLanguage.Kazakh;
        if (systemLanguage.StartsWith("uk", StringComparison.OrdinalIgnoreCase))
            return AppLanguage.Ukrainian;
        if (systemLanguage.StartsWith("de", StringComparison.OrdinalIgnoreCase))
            return AppLanguage.German;
        return AppLanguage.English;
    }

    /// <summary>
    /// One table per concrete language; System needs no table because ResolveLanguage replaces it
    /// before any lookup. Each table is built once, when the class is first used.
    /// </summary>
    private static readonly Dictionary<AppLanguage, Dictionary<string, string>> Strings = new()
    {
        [AppLanguage.Russian] = CreateRu(),
        [AppLanguage.English] = CreateEn(),
        [AppLanguage.Kazakh] = CreateKk(),
        [AppLanguage.Ukrainian] = CreateUk(),
        [AppLanguage.German] = CreateDe()
    };

    /// <summary>
    /// The Russian table is written out in full with the same keys as the English one. A key added
    /// to one table must also be added to the other, or T returns the bare key in that language.
    /// </summary>
    private static Dictionary<string, string> CreateRu() => new()
    {
        ["App.Title"] = "API Checker",
        ["Server"] = "Сервер",
        ["Server.Placeholder"] = "Выберите сервер",
        ["CheckAll"] = "Check ALL",
        ["Version"] = "Версия 1.0",
        ["DevelopedBy"] = "Разработано GARRIVEL",
        ["Tooltip.Log"] = "Лог",
        ["Tooltip.Settings"] = "Настройки",
        ["Tooltip.RunCheck"] = "Выполнить проверку",
        ["Tab.Response"] = "Ответ сервера",
        ["Tab.Request"] = "Запрос к серверу",
        ["Copy"] = "Копировать",
        ["Clear"] = "Очистить",
        ["Credentials"] = "Учётные данные",
        ["ApiKey"] = "API Key",
        ["ApiKey.Placeholder"] = "Ключ из iikoWeb",
        ["OrgId.Placeholder"] = "Organization ID",
        ["Error.ApiKeyRequired"] = "Введите API Key.",
        ["Error.OrgIdRequired"] = "Для этой проверки нужен Organization ID.",
        ["Settings.Title"] = "Настройки",
        ["Settings.Language"] = "Язык программы",
        ["Settings.Theme"] = "Тема",
        ["Settings.DeveloperData"] = "Данные разработчика",
        ["Settings.AppId"] = "App ID",
        ["Settings.ClientSecret"] = "Client Secret",
        ["Settings.SaveAndForget"] = "Забыть",
        ["Settings.Save"] = "Сохранить",
        ["Settings.Cancel"] = "Отмена",
        ["Lang.System"] = "Как в системе",
        ["Lang.Russian"] = "Русский",
        ["Lang.Kazakh"] = "Казахский",
        ["Lang.Ukrainian"] = "Украинский",
        ["Lang.English"] = "Английский",
        ["Lang.German"] = "Немецкий",
        ["Theme.System"] = "Как в системе",
        ["Theme.Light"] = "Светлая",
        ["Theme.Dark"] = "Тёмная",
        ["Log.NotFound"] = "Файл журнала не найден.",
        ["Log.OpenFailed"] = "Не удалось открыть журнал."
    };

    /// <summary>
    /// The English table is also the base copied into the Kazakh, Ukrainian and German tables. A
    /// key added here reaches those three in English until they override it.
    /// </summary>
    private static Dictionary<string, string> CreateEn() => new()
    {
        ["App.Title"] = "API Checker",
        ["Server"] = "Server",
        ["Server.Placeholder"] = "Select server",
        ["CheckAll"] = "Check ALL",
        ["Version"] = "Version 1.0",
        ["DevelopedBy"] = "Developed by GARRIVEL",
        ["Tooltip.Log"] = "Log",
        ["Tooltip.Settings"] = "Settings",
        ["Tooltip.RunCheck"] = "Run check",
        ["Tab.Response"] = "Server response",
        ["Tab.Request"] = "Request to server",
        ["Copy"] = "Copy",
        ["Clear"] = "Clear",
        ["Credentials"] = "Credentials",
        ["ApiKey"] = "API Key",
        ["ApiKey.Placeholder"] = "Key from iikoWeb",
        ["OrgId.Placeholder"] = "Organization ID",
        ["Error.ApiKeyRequired"] = "Enter the API Key.",
        ["Error.OrgIdRequired"] = "This check needs an Organization ID.",
        ["Settings.Title"] = "Settings",
        ["Settings.Language"] = "Language",
        ["Settings.Theme"] = "Theme",
        ["Settings.DeveloperData"] = "Developer data",
        ["Settings.AppId"] = "App ID",
        ["Settings.ClientSecret"] = "Client Secret",
        ["Settings.SaveAndForget"] = "Forget",
        ["Settings.Save"] = "Save",
        ["Settings.Cancel"] = "Cancel",
        ["Lang.System"] = "System default",
        ["Lang.Russian"] = "Russian",
        ["Lang.Kazakh"] = "Kazakh",
        ["Lang.Ukrainian"] = "Ukrainian",
        ["Lang.English"] = "English",
        ["Lang.German"] = "German",
        ["Theme.System"] = "System default",
        ["Theme.Light"] = "Light",
        ["Theme.Dark"] = "Dark",
        ["Log.NotFound"] = "Log file not found.",
        ["Log.OpenFailed"] = "Could not open log file."
    };

    /// <summary>
    /// Starts from a fresh copy of the English table and overwrites the listed keys by indexer.
    /// Unlisted keys, such as "Tooltip.RunCheck", "ApiKey.Placeholder" and the error and log
    /// messages, stay in English.
    /// </summary>
    private static Dictionary<string, string> CreateKk() => new(CreateEn())
    {
        ["Server"] = "Сервер",
        ["Server.Placeholder"] = "Серверді таңдаңыз",
        ["Version"] = "Нұсқа 1.0",
        ["DevelopedBy"] = "GARRIVEL әзірледі",
        ["Tooltip.Log"] = "Журнал",
        ["Tooltip.Settings"] = "Баптаулар",
        ["Tab.Response"] = "Сервер жауабы",
        ["Tab.Request"] = "Серверге сұраныс",
        ["Copy"] = "Көшіру",
        ["Clear"] = "Тазалау",
        ["Credentials"] = "Тіркелгі деректері",
        ["Settings.Title"] = "Баптаулар",
        ["Settings.Language"] = "Бағдарлама тілі",
        ["Settings.Theme"] = "Тема",
        ["Settings.DeveloperData"] = "Әзірлеуші деректері",
        ["Settings.SaveAndForget"] = "Ұмыту",
        ["Settings.Save"] = "Сақтау",
        ["Settings.Cancel"] = "Болдырмау",
        ["Lang.System"] = "Жүйедегідей",
        ["Lang.Russian"] = "Орысша",
        ["Lang.Kazakh"] = "Қазақша",
        ["Lang.Ukrainian"] = "Украинша",
        ["Lang.English"] = "Ағылшынша",
        ["Lang.German"] = "Немісше",
        ["Theme.System"] = "Жүйедегідей",
        ["Theme.Light"] = "Ашық",
        ["Theme.Dark"] = "Қараңғы"
    };

    /// <summary>
    /// Built the same way as the Kazakh table, over its own English copy, with the same keys
    /// overridden.
    /// </summary>
    private static Dictionary<string, string> CreateUk() => new(CreateEn())
    {
        ["Server"] = "Сервер",
        ["Server.Placeholder"] = "Оберіть сервер",
        ["Version"] = "Версія 1.0",
        ["DevelopedBy"] = "Розроблено GARRIVEL",
        ["Tooltip.Log"] = "Журнал",
        ["Tooltip.Settings"] = "Налаштування",
        ["Tab.Response"] = "Відповідь сервера",
        ["Tab.Request"] = "Запит до сервера",
        ["Copy"] = "Копіювати",
        ["Clear"] = "Очистити",
        ["Credentials"] = "Облікові дані",
        ["Settings.Title"] = "Налаштування",
        ["Settings.Language"] = "Мова програми",
        ["Settings.Theme"] = "Тема",
        ["Settings.DeveloperData"] = "Дані розробника",
        ["Settings.SaveAndForget"] = "Забути",
        ["Settings.Save"] = "Зберегти",
        ["Settings.Cancel"] = "Скасувати",
        ["Lang.System"] = "Як у системі",
        ["Lang.Russian"] = "Російська",
        ["Lang.Kazakh"] = "Казахська",
        ["Lang.Ukrainian"] = "Українська",
        ["Lang.English"] = "Англійська",
        ["Lang.German"] = "Німецька",
        ["Theme.System"] = "Як у системі",
        ["Theme.Light"] = "Світла",
        ["Theme.Dark"] = "Темна"
    };

    /// <summary>
    /// Follows the same pattern and key set as the Kazakh and Ukrainian tables, again over a
    /// separate English copy.
    /// </summary>
    private static Dictionary<string, string> CreateDe() => new(CreateEn())
    {
        ["Server"] = "Server",
        ["Server.Placeholder"] = "Server auswählen",
        ["Version"] = "Version 1.0",
        ["DevelopedBy"] = "Entwickelt von GARRIVEL",
        ["Tooltip.Log"] = "Protokoll",
        ["Tooltip.Settings"] = "Einstellungen",
        ["Tab.Response"] = "Serverantwort",
        ["Tab.Request"] = "Anfrage an Server",
        ["Copy"] = "Kopieren",
        ["Clear"] = "Leeren",
        ["Credentials"] = "Anmeldedaten",
        ["Settings.Title"] = "Einstellungen",
        ["Settings.Language"] = "Sprache",
        ["Settings.Theme"] = "Design",
        ["Settings.DeveloperData"] = "Entwicklerdaten",
        ["Settings.SaveAndForget"] = "Vergessen",
        ["Settings.Save"] = "Speichern",
        ["Settings.Cancel"] = "Abbrechen",
        ["Lang.System"] = "Systemstandard",
        ["Lang.Russian"] = "Russisch",
        ["Lang.Kazakh"] = "Kasachisch",
        ["Lang.Ukrainian"] = "Ukrainisch",
        ["Lang.English"] = "Englisch",
        ["Lang.German"] = "Deutsch",
        ["Theme.System"] = "Systemstandard",
        ["Theme.Light"] = "Hell",
        ["Theme.Dark"] = "Dunkel"
    };
}
