using ApiChecker.Services;
using Microsoft.UI.Xaml;

namespace ApiChecker;

/// <summary>
/// Application entry point, configures startup logging and opens the main window.
/// Точка входа приложения: настраивает запись событий и открывает главное окно.
/// </summary>
public partial class App : Application
{
    private Window? _window;

    /// <summary>
    /// Initializes the WinUI application and global logging.
    /// Инициализирует приложение WinUI и глобальное логирование.
    /// </summary>
    public App()
    {
        // Логируем необработанные исключения, чтобы ошибки в интерфейсе не оставались без следа.
        // Log unhandled exceptions so UI errors do not disappear silently.
        UnhandledException += static (_, e) =>
        {
            // Фиксируем необработанное исключение в журнале приложения.
            // Log the unhandled exception to the application journal.
            AppLogger.Error("Необработанное исключение в приложении.", e.Exception);
            // Leaving Handled false keeps the default crash behaviour, so the handler only records
            // the exception and does not let the app continue in an unknown state.
            e.Handled = false;
        };

        InitializeComponent();
        AppLogger.Info("Приложение WinUI инициализировано.");
    }

    /// <summary>
    /// Creates the main application window.
    /// Создает главное окно приложения.
    /// </summary>
    protected override void OnLaunched(LaunchActivatedEventArgs args)
    {
        AppLogger.Info("Создание главного окна.");
        _window = new MainWindow();
        // The window stays hidden until Activate is called, so the "displayed" log entry must come
        // after this call.
        _window.Activate();
        AppLogger.Info("Главное окно отображено.");
    }
}
