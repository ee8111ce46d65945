/*
 * Starts the WinUI 3 app: it logs session details, points the Windows App Runtime at the
 * executable's folder, forces the runtime DLL to load, and then starts the XAML application.
 * Logging starts first so that a runtime load failure is recorded.
 */
using System;
using System.Runtime.InteropServices;
using ApiChecker.Services;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using WinRT;

namespace ApiChecker;

public static class Program
{
    [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "WindowsAppRuntime_EnsureIsLoaded")]
    private static extern int WindowsAppRuntime_EnsureIsLoaded();

    [STAThread]
    public static void Main(string[] args)
    {
        AppLogger.InitializeForNewSession();
        AppLogger.Info("Запуск программы API Checker.");
        AppLogger.Info($"Версия: {typeof(Program).Assembly.GetName().Version}");
        AppLogger.Info("Каталог данных приложения: " + AppPaths.AppDataDirectory);
        
        var baseDirectory = AppContext.BaseDirectory;
        // This is set before the native load call below runs.
        Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", baseDirectory);
        AppLogger.Info("Рабочий каталог: " + baseDirectory);

        try
        {
            var result = WindowsAppRuntime_EnsureIsLoaded();
            // A failing HRESULT has its high bit set, so it reads as a negative int and becomes
            // the process exit code.
            if (result < 0)
            {
                AppLogger.Error($"WindowsAppRuntime_EnsureIsLoaded завершился с ошибкой: 0x{result:X8}");
                Environment.Exit(result);
            }
            AppLogger.Info("Windows App Runtime успешно загружен.");
        }
        catch (Exception ex)
        {
            AppLogger.Error("Критическая ошибка при загрузке Windows App Runtime.", ex);
            // Rethrowing after logging keeps the original exception and stack.
            throw;
        }

        // This runs before any WinRT object, including Application, is created.
        ComWrappersSupport.InitializeComWrappers();
        AppLogger.Info("Инициализация пользовательского интерфейса WinUI 3.");
        
        Application.Start((p) =>
        {
            // Awaits inside App resume on this UI thread's dispatcher queue.
            SynchronizationContext.SetSynchronizationContext(new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread()));
            _ = new App();
        });
    }
}
