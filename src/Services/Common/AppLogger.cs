/*
 * Keeps one session log file. The first initialization moves any existing current log to a
 * timestamped archive name, then opens the current path for appending with AutoFlush, so each line
 * reaches disk as it is written. Every write takes SyncRoot. Write initializes lazily, so callers
 * need not call InitializeForNewSession first. If the file cannot be opened, _writer stays null,
 * and every later line is silently dropped through the null-conditional calls instead of throwing.
 */
using System.Text;

namespace ApiChecker.Services;

/// <summary>
/// Журнал сеанса: один текущий файл. При следующем запуске программы он переименовывается с датой и временем в имени.
/// </summary>
public static class AppLogger
{
    private static readonly object SyncRoot = new();
    private static StreamWriter? _writer;
    private static bool _initialized;

    public static string CurrentLogFilePath { get; private set; } = string.Empty;

    public static void InitializeForNewSession()
    {
        lock (SyncRoot)
        {
            // Makes repeated calls no-ops, including the nested call from Write. The lock is
            // re-entrant, so that call is already inside SyncRoot.
            if (_initialized)
            {
                return;
            }

            AppPaths.EnsureCreated();
            ArchiveCurrentLogIfExists();
            CurrentLogFilePath = AppPaths.CurrentLogFilePath;
            try
            {
                _writer = new StreamWriter(CurrentLogFilePath, append: true, Encoding.UTF8)
                {
                    AutoFlush = true
                };
            }
            catch (IOException)
            {
                // Журнал открыт другим запущенным экземпляром программы: этот сеанс идёт без файла журнала.
            }

            // The flag is set even when opening failed, so a missing writer does not make every
            // later Write retry the archive and open steps.
            _initialized = true;
            WriteInternal("INFO", "Создан новый журнал текущего сеанса.");
            WriteInternal("INFO", $"Путь к журналу: {CurrentLogFilePath}");
        }
    }

    public static void Info(string message) => Write("INFO", message);

    public static void Warning(string message) => Write("WARN", message);

    public static void Error(string message, Exception? exception = null) => Write("ERROR", message, exception);

    /// <summary>
    /// Записывает полный HTTP-обмен (запрос и ответ) в текущий файл журнала.
    /// </summary>
    public static void LogHttpExchange(string requestText, string responseText, int maxBodyLength = 200_000)
    {
        Write("HTTP", "----- Запрос к серверу -----");
        // Each body is truncated before it is masked. The text passed on is therefore at most
        // maxBodyLength characters plus the appended truncation note.
        WriteBlock(LogSanitizer.MaskSecrets(TruncateForLog(requestText, maxBodyLength)));
        Write("HTTP", "----- Ответ сервера -----");
        WriteBlock(LogSanitizer.MaskSecrets(TruncateForLog(responseText, maxBodyLength)));
        Write("HTTP", "----- Конец HTTP-обмена -----");
    }

    public static void Write(string level, string message, Exception? exception = null)
    {
        lock (SyncRoot)
        {
            if (!_initialized)
            {
                InitializeForNewSession();
            }

            WriteInternal(level, message, exception);
        }
    }

    private static void ArchiveCurrentLogIfExists()
    {
        if (!File.Exists(AppPaths.CurrentLogFilePath))
        {
            return;
        }

        // The timestamp has one-second resolution, so two sessions started in the same second
        // produce the same archive name. The second move then fails and is caught below.
        var archiveName = $"log-apicheck-{DateTime.Now:yyyy-MM-dd-HH-mm-ss}.log";
        var archivePath = Path.Combine(AppPaths.LogsDirectory, archiveName);
        try
        {
            File.Move(AppPaths.CurrentLogFilePath, archivePath);
        }
        catch (IOException)
        {
            // Журнал занят другим экземпляром или архив с этим именем уже есть: журнал остаётся и дописывается.
        }
    }

    private static void WriteInternal(string level, string message, Exception? exception = null)
    {
        var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        // Every entry has the form "[yyyy-MM-dd HH:mm:ss.fff] [LEVEL] message", and an exception
        // follows on its own line(s) via its ToString.
        _writer?.WriteLine($"[{timestamp}] [{level}] {message}");
        if (exception is not null)
        {
            _writer?.WriteLine(exception);
        }
    }

    private static void WriteBlock(string text)
    {
        // Empty or whitespace-only bodies are logged as a single "(пусто)" marker. Other text is
        // written line by line, each line getting its own timestamp and HTTP level.
        if (string.IsNullOrWhiteSpace(text))
        {
            WriteInternal("HTTP", "(пусто)");
            return;
        }

        using var reader = new StringReader(text);
        while (reader.ReadLine() is { } line)
        {
            WriteInternal("HTTP", line);
        }
    }

    private static string TruncateForLog(string text, int maxLength)
    {
        if (string.IsNullOrEmpty(text) || text.Length <= maxLength)
        {
            return text;
        }

        // With maxLength 200_000 and a 250_000-character body, this keeps the first 200_000
        // characters, then a newline and a note reporting 250000 total.
        return text[..maxLength] + Environment.NewLine + $"... (лог обрезан, всего символов: {text.Length})";
    }
}
