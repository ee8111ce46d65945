/*
 * Code-behind for the main window: it binds the layout to one MainViewModel, sizes the window,
 * sets its icon, and applies theme, title bar and localized text. The constructor runs these steps
 * in order. Two output toggle tabs and the view model's ShowResponse flag are kept in step in both
 * directions. Closing the window unsubscribes from language changes and saves settings. The log
 * and settings buttons open the log file through the shell or show dialogs hosted on this window's
 * XamlRoot.
 */
using ApiChecker.Models;
using ApiChecker.Services;
using ApiChecker.ViewModels;
using ApiChecker.Views;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using WinRT.Interop;

namespace ApiChecker;

public sealed partial class MainWindow
{
    public MainWindow()
    {
        // Must run first, because every later step touches named XAML elements such as RootGrid,
        // AppTitleBar and the tab toggles.
        this.InitializeComponent();
        SetWindowSize(1120, 920);
        SetWindowIcon();
        RootGrid.DataContext = ViewModel;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        // Removed again in MainWindow_Closed, so the service stops calling into a window that has
        // closed.
        LocalizationService.LanguageChanged += OnLanguageChanged;
        Closed += MainWindow_Closed;
        // Recomputes the title bar drag region after every layout size change.
        RootGrid.SizeChanged += (_, _) => UpdateTitleBarDragRegion();
        ThemeService.ApplyToWindow(this, ViewModel.Theme);
        TitleBarService.Configure(this, AppTitleBar, ViewModel.Theme);
        ApplyLocalization();
        // Sets the initial tab state from the view model, since no PropertyChanged has fired yet.
        SyncOutputTabs();
    }

    public MainViewModel ViewModel { get; } = new();

    /// <summary>
    /// Runs the same two theme steps as the constructor, so a theme chosen at runtime reaches both
    /// the window and the title bar.
    /// </summary>
    public void ApplyTheme(AppThemePreference theme)
    {
        ThemeService.ApplyToWindow(this, theme);
        TitleBarService.Configure(this, AppTitleBar, theme);
    }

    private void UpdateTitleBarDragRegion()
    {
        var appWindow = AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this)));
        var titleBar = appWindow.TitleBar;
        // Skips the update when the AppWindow exposes no title bar.
        if (titleBar is not null)
        {
            TitleBarService.UpdateDragRegion(appWindow, titleBar);
        }
    }

    public void ApplyLocalization()
    {
        AppTitleText.Text = LocalizationService.T("App.Title");
        ServerLabel.Text = LocalizationService.T("Server");
        ServerComboBox.PlaceholderText = LocalizationService.T("Server.Placeholder");
        CheckAllButton.Content = LocalizationService.T("CheckAll");
        VersionText.Text = LocalizationService.T("Version");
        DevelopedByText.Text = LocalizationService.T("DevelopedBy");
        ToolTipService.SetToolTip(OpenLogButton, LocalizationService.T("Tooltip.Log"));
        ToolTipService.SetToolTip(OpenSettingsButton, LocalizationService.T("Tooltip.Settings"));
        ResponseTab.Content = LocalizationService.T("Tab.Response");
        RequestTab.Content = LocalizationService.T("Tab.Request");
        CopyButton.Label = LocalizationService.T("Copy");
        ClearButton.Label = LocalizationService.T("Clear");
        CredentialsLabel.Text = LocalizationService.T("Credentials");
        ApiKeyLabel.Text = LocalizationService.T("ApiKey");
        ApiKeyBox.PlaceholderText = LocalizationService.T("ApiKey.Placeholder");
        OrganizationIdBox.PlaceholderText = LocalizationService.T("OrgId.Placeholder");
    }

    private void OnLanguageChanged()
    {
        ApplyLocalization();
    }

    private void MainWindow_Closed(object sender, WindowEventArgs args)
    {
        LocalizationService.LanguageChanged -= OnLanguageChanged;
        AppLogger.Info("Закрытие главного окна. Сохранение настроек.");
        ViewModel.SaveSettings();
        AppLogger.Info("Завершение работы программы API Checker.");
    }

    private void SetWindowIcon()
    {
        // The icon is looked up under Assets next to the executable; if it is missing, the default
        // icon stays and nothing is reported.
        var iconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "AppIcon.ico");
        if (!File.Exists(iconPath))
        {
            return;
        }

        AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this)))
            .SetIcon(iconPath);
    }

    private void SetWindowSize(int width, int height)
    {
        var appWindow = AppWindow.GetFromWindowId(Win32Interop.GetWindowIdFromWindow(WindowNative.GetWindowHandle(this)));
        // AppWindow.Resize takes the size in physical pixels, not scaled XAML units.
        appWindow.Resize(new Windows.Graphics.SizeInt32(width, height));
        // IsResizable exists only on an overlapped presenter; other presenters are left as they
        // are.
        if (appWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.IsResizable = true;
        }
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Both names trigger a resync, though SyncOutputTabs reads only ShowResponse.
        if (e.PropertyName is nameof(MainViewModel.ShowResponse) or nameof(MainViewModel.SelectedTabIndex))
        {
            SyncOutputTabs();
        }
    }

    /// <summary>
    /// Keeps exactly one of the two toggles checked.
    /// </summary>
    private void SyncOutputTabs()
    {
        ResponseTab.IsChecked = ViewModel.ShowResponse;
        RequestTab.IsChecked = !ViewModel.ShowResponse;
    }

    /// <summary>
    /// Shared by both tabs; the one now checked decides the flag. If the setter raises
    /// PropertyChanged, SyncOutputTabs runs again and rewrites the same checked states.
    /// </summary>
    private void OutputTab_Checked(object sender, RoutedEventArgs e)
    {
        if (ResponseTab.IsChecked == true)
        {
            ViewModel.ShowResponse = true;
            AppLogger.Info("Пользователь переключился на вкладку «Ответ сервера».");
        }
        else if (RequestTab.IsChecked == true)
        {
            ViewModel.ShowResponse = false;
            AppLogger.Info("Пользователь переключился на вкладку «Запрос к серверу».");
        }
    }

    private void OpenLogButton_Click(object sender, RoutedEventArgs e)
    {
        var logPath = AppLogger.CurrentLogFilePath;
        // Covers both an unset log path and a file that no longer exists.
        if (string.IsNullOrWhiteSpace(logPath) || !File.Exists(logPath))
        {
            // The dialog task is discarded, so this handler returns without waiting for the user
            // to close it.
            _ = ShowMessageAsync(LocalizationService.T("Log.NotFound"));
            return;
        }

        try
        {
            // With UseShellExecute, the path opens in the app associated with its file type
            // instead of being run as a program.
            Process.Start(new ProcessStartInfo(logPath)
            {
                UseShellExecute = true
            });
            AppLogger.Info("Открыт текущий журнал: " + logPath);
        }
        catch (Exception exception)
        {
            AppLogger.Error("Не удалось открыть файл журнала.", exception);
            _ = ShowMessageAsync(LocalizationService.T("Log.OpenFailed"));
        }
    }

    private async void OpenSettingsButton_Click(object sender, RoutedEventArgs e)
    {
        // A ContentDialog needs the XamlRoot of the window it appears over.
        var dialog = new SettingsDialog(ViewModel, this)
        {
            XamlRoot = Content.XamlRoot
        };
        AppLogger.Info("Открыто окно настроек.");
        await dialog.ShowAsync();
    }

    private async Task ShowMessageAsync(string message)
    {
        var dialog = new ContentDialog
        {
            Title = LocalizationService.T("App.Title"),
            Content = message,
            CloseButtonText = "OK",
            XamlRoot = Content.XamlRoot
        };
        await dialog.ShowAsync();
    }

    private void SendButton_Click(object sender, RoutedEventArgs e)
    {
        // Only a Button whose Tag holds a CheckItemViewModel goes on; any other sender is ignored.
        if (sender is not Button { Tag: CheckItemViewModel check })
        {
            return;
        }

        // Honors CanExecute, so a check the command currently refuses is not sent.
        if (ViewModel.SendCommand.CanExecute(check))
        {
            ViewModel.SendCommand.Execute(check);
        }
    }
}
