/*
 * Drives the main window. The constructor loads saved settings into backing fields, builds the
 * fixed list of checks, raises notifications for the loaded values, and creates the commands.
 * Running a check sends the selected server, credentials and organization id to _api.ExecuteAsync
 * and stores the result on that check item. RequestText, ResponseText and ActiveText are proxies
 * onto SelectedCheck, so they are re-announced whenever the selection or the selected item's
 * content changes. IsBusy gates both run commands, and every change to it or to the displayed text
 * re-raises CanExecuteChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ApiChecker.Models;
using ApiChecker.Services;

namespace ApiChecker.ViewModels;

public sealed class MainViewModel : INotifyPropertyChanged
{
    private readonly AppSettings _settings;
    private readonly IikoApiService _api = new();
    private IikoServer _selectedServer = IikoServer.All[0];
    private CheckItemViewModel? _selectedCheck;
    private string _apiKey = string.Empty;
    private string _appId = string.Empty;
    private string _clientSecret = string.Empty;
    private string _organizationId = string.Empty;
    private bool _showResponse = true;
    private bool _isBusy;
    private AppLanguage _language;
    private AppThemePreference _theme;

    public MainViewModel()
    {
        AppLogger.Info("Инициализация главной модели представления.");
        _settings = SettingsService.Load();
        // Settings are applied to backing fields rather than through the setters, so the
        // SelectedServer setter's session reset and ResetCheckStatuses do not run while Checks is
        // still null.
        ApplySettings(_settings);

        Servers = new ObservableCollection<IikoServer>(IikoServer.All);
        Checks = new ObservableCollection<CheckItemViewModel>
        {
            new(CheckKind.Token, "Token"),
            new(CheckKind.Organizations, "Organizations"),
            new(CheckKind.Terminals, "Terminals"),
            new(CheckKind.OrderTypes, "OrderTypes"),
            new(CheckKind.Payments, "Payments"),
            new(CheckKind.Discounts, "Discounts"),
            new(CheckKind.Nomenclature, "Nomenclature", requiresOrganizationId: true),
            new(CheckKind.StopLists, "StopLists"),
            new(CheckKind.IikoWebMenuIds, "IikoWeb MenuIds"),
            new(CheckKind.IikoWebMenuById, "IikoWeb Menu by id")
        };

        // At this point the commands are still null. The `as IRelayCommand` casts in
        // NotifyCommandsCanExecuteChanged then yield null, and the refresh triggered here skips
        // them.
        SelectedCheck = Checks[0];
        NotifyLoadedSettings();
        LocalizationService.SetLanguage(Language);

        // SendCommand's predicate ignores its parameter and only checks IsBusy. Copy and Clear are
        // enabled only while the visible text has non-whitespace content.
        SendCommand = new AsyncRelayCommand<CheckItemViewModel>(SendCheckAsync, _ => !IsBusy);
        CheckAllCommand = new AsyncRelayCommand(CheckAllAsync, () => !IsBusy);
        CopyCommand = new RelayCommand(CopyActiveText, () => !string.IsNullOrWhiteSpace(ActiveText));
        ClearCommand = new RelayCommand(ClearActiveText, () => !string.IsNullOrWhiteSpace(ActiveText));
        AppLogger.Info($"Выбран сервер: {SelectedServer.Name} ({SelectedServer.BaseUrl}).");
        AppLogger.Info("Главная модель представления готова к работе.");
    }

    public ObservableCollection<IikoServer> Servers { get; }
    public ObservableCollection<CheckItemViewModel> Checks { get; }

    public IikoServer SelectedServer
    {
        get => _selectedServer;
        set
        {
            // SetField returns false for the same server, so reselecting it neither resets the API
            // session nor clears results.
            if (!SetField(ref _selectedServer, value))
            {
                return;
            }

            AppLogger.Info($"Пользователь сменил сервер на: {value.Name} ({value.BaseUrl}). Сессия API сброшена.");
            _api.ResetSession();
            // Results from the previous server are cleared on every server change: all statuses go
            // back to None and the texts are emptied.
            ResetCheckStatuses();
        }
    }

    public CheckItemViewModel? SelectedCheck
    {
        get => _selectedCheck;
        set
        {
            if (!SetField(ref _selectedCheck, value))
            {
                return;
            }

            RefreshDisplayedContent();
        }
    }

    public string ResponseText
    {
        get => SelectedCheck?.ResponseText ?? string.Empty;
        set
        {
            // Without a selected check, assignments are discarded and the getter returns an empty
            // string.
            if (SelectedCheck is null)
            {
                return;
            }

            SelectedCheck.ResponseText = value;
            OnPropertyChanged();
            // ActiveText depends on this value and the command predicates depend on ActiveText, so
            // both are re-announced along with the property itself.
            OnPropertyChanged(nameof(ActiveText));
            NotifyCommandsCanExecuteChanged();
        }
    }

    public string RequestText
    {
        get => SelectedCheck?.RequestText ?? string.Empty;
        set
        {
            if (SelectedCheck is null)
            {
                return;
            }

            SelectedCheck.RequestText = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(ActiveText));
            NotifyCommandsCanExecuteChanged();
        }
    }

    public string ApiKey
    {
        get => _apiKey;
        set => SetField(ref _apiKey, value);
    }

    public string AppId
    {
        get => _appId;
        set => SetField(ref _appId, value);
    }

    public string ClientSecret
    {
        get => _clientSecret;
        set => SetField(ref _clientSecret, value);
    }

    public string OrganizationId
    {
        get => _organizationId;
        set => SetField(ref _organizationId, value);
    }

    public AppLanguage Language
    {
        get => _language;
        set => SetField(ref _language, value);
    }

    public AppThemePreference Theme
    {
        get => _theme;
        set => SetField(ref _theme, value);
    }

    /// <summary>
    /// Сохраняет настройки интерфейса и данные разработчика.
    /// </summary>
    public void SaveSettings()
    {
        _settings.SelectedServerBaseUrl = SelectedServer.BaseUrl;
        _settings.AppId = AppId;
        _settings.ClientSecret = ClientSecret;
        _settings.Language = Language;
        _settings.Theme = Theme;
        SettingsService.Save(_settings);
    }

    public void ClearDeveloperData()
    {
        // Both the bound properties and the settings object are cleared before saving, so the UI
        // and the stored file agree.
        AppId = string.Empty;
        ClientSecret = string.Empty;
        _settings.AppId = string.Empty;
        _settings.ClientSecret = string.Empty;
        SettingsService.Save(_settings);
    }

    public bool ShowResponse
    {
        get => _showResponse;
        set
        {
            if (!SetField(ref _showResponse, value))
            {
                return;
            }

            OnPropertyChanged(nameof(ActiveText));
            OnPropertyChanged(nameof(ShowRequest));
            OnPropertyChanged(nameof(SelectedTabIndex));
            NotifyCommandsCanExecuteChanged();
        }
    }

    public bool ShowRequest => !ShowResponse;

    /// <summary>
    /// Index 0 is the response tab and 1 the request tab. Any nonzero value selects the request.
    /// For example, setting 1 makes ShowResponse false, so ActiveText returns RequestText.
    /// </summary>
    public int SelectedTabIndex
    {
        get => ShowResponse ? 0 : 1;
        set => ShowResponse = value == 0;
    }

    public string ActiveText => ShowResponse ? ResponseText : RequestText;

    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            if (!SetField(ref _isBusy, value))
            {
                return;
            }

            NotifyCommandsCanExecuteChanged();
        }
    }

    public System.Windows.Input.ICommand SendCommand { get; }
    public System.Windows.Input.ICommand CheckAllCommand { get; }
    public System.Windows.Input.ICommand CopyCommand { get; }
    public System.Windows.Input.ICommand ClearCommand { get; }

    private async Task SendCheckAsync(CheckItemViewModel? item)
    {
        // The IsBusy check is repeated here because Execute can be invoked without a prior
        // CanExecute check.
        if (item is null || IsBusy)
        {
            return;
        }

        AppLogger.Info($"Запуск одиночной проверки: {item.Name}.");
        // The item is selected before running, so the view shows the check whose result is about
        // to arrive.
        SelectedCheck = item;
        IsBusy = true;
        try
        {
            await RunCheckAsync(item);
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task CheckAllAsync()
    {
        if (IsBusy)
        {
            return;
        }

        AppLogger.Info("Запуск последовательной проверки всех доступных пунктов (Check ALL).");
        IsBusy = true;
        try
        {
            foreach (var check in Checks)
            {
                // Skipped items get status None but keep any request and response text from an
                // earlier run.
                if (_api.ShouldSkipInCheckAll(check.Kind, OrganizationId))
                {
                    AppLogger.Info($"Пункт «{check.Name}» пропущен в Check ALL: не хватает данных для запроса.");
                    check.Status = CheckStatus.None;
                    continue;
                }

                SelectedCheck = check;
                await RunCheckAsync(check);
                // Token is first in the list, so its failure stops the run before any other check.
                // Errors in other checks do not stop the loop.
                if (check.Status == CheckStatus.Error && check.Kind == CheckKind.Token)
                {
                    AppLogger.Warning("Check ALL остановлен: ошибка получения Token.");
                    break;
                }
            }

            AppLogger.Info("Check ALL завершён.");
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task RunCheckAsync(CheckItemViewModel item)
    {
        // Running is set before the await, so the list shows progress while the request is in
        // flight.
        item.Status = CheckStatus.Running;
        AppLogger.Info($"Выполняется API-запрос для «{item.Name}» на сервере {SelectedServer.Name}.");
        try
        {
            var result = await _api.ExecuteAsync(
                item.Kind,
                SelectedServer,
                ApiKey,
                AppId,
                ClientSecret,
                OrganizationId);
            item.RequestText = result.RequestText;
            item.ResponseText = result.ResponseText;
            item.Status = result.IsSuccess ? CheckStatus.Success : CheckStatus.Error;
            if (result.IsSuccess)
            {
                AppLogger.Info($"Проверка «{item.Name}» выполнена успешно.");
            }
            else
            {
                AppLogger.Warning($"Проверка «{item.Name}» завершилась с ошибкой: {result.ErrorMessage ?? "неизвестная ошибка"}.");
            }

            // The main view model's text properties read from SelectedCheck. A refresh is needed
            // only when this item is still selected, since the user may change the selection
            // during the await.
            if (ReferenceEquals(item, SelectedCheck))
            {
                RefreshDisplayedContent();
            }
        }
        catch (Exception ex)
        {
            // On an exception only the response text and status are replaced. RequestText keeps
            // whatever it held before.
            item.ResponseText = ex.Message;
            item.Status = CheckStatus.Error;
            AppLogger.Error($"Исключение при проверке «{item.Name}».", ex);
            if (ReferenceEquals(item, SelectedCheck))
            {
                RefreshDisplayedContent();
            }
        }
    }

    private void RefreshDisplayedContent()
    {
        OnPropertyChanged(nameof(ResponseText));
        OnPropertyChanged(nameof(RequestText));
        OnPropertyChanged(nameof(ActiveText));
        NotifyCommandsCanExecuteChanged();
    }

    private void CopyActiveText()
    {
        if (string.IsNullOrWhiteSpace(ActiveText))
        {
            return;
        }

        var dataPackage = new Windows.ApplicationModel.DataTransfer.DataPackage();
        dataPackage.SetText(ActiveText);
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(dataPackage);
        // Flush keeps the copied text on the clipboard after the application closes.
        Windows.ApplicationModel.DataTransfer.Clipboard.Flush();
        AppLogger.Info($"Скопировано в буфер обмена: {(ShowResponse ? "ответ сервера" : "запрос к серверу")} для «{SelectedCheck?.Name ?? "—"}».");
    }

    private void ClearActiveText()
    {
        if (ShowResponse)
        {
            // Clearing goes through the proxy setters, so the item, ActiveText and command states
            // are all notified.
            ResponseText = string.Empty;
            AppLogger.Info($"Очищен ответ сервера для «{SelectedCheck?.Name ?? "—"}».");
        }
        else
        {
            RequestText = string.Empty;
            AppLogger.Info($"Очищен текст запроса для «{SelectedCheck?.Name ?? "—"}».");
        }
    }

    private void ResetCheckStatuses()
    {
        foreach (var check in Checks)
        {
            check.Reset();
        }

        RefreshDisplayedContent();
    }

    private void ApplySettings(AppSettings settings)
    {
        // The saved URL must match a known BaseUrl exactly (case-sensitive). Any other value,
        // including an empty one, falls back to the first server.
        _selectedServer = IikoServer.All.FirstOrDefault(s => s.BaseUrl == settings.SelectedServerBaseUrl)
            ?? IikoServer.All[0];
        _appId = settings.AppId;
        _clientSecret = settings.ClientSecret;
        _language = settings.Language;
        _theme = settings.Theme;
        AppLogger.Info("Применены сохранённые настройки пользователя.");
    }

    private void NotifyLoadedSettings()
    {
        OnPropertyChanged(nameof(SelectedServer));
        OnPropertyChanged(nameof(ApiKey));
        OnPropertyChanged(nameof(AppId));
        OnPropertyChanged(nameof(ClientSecret));
        OnPropertyChanged(nameof(OrganizationId));
        OnPropertyChanged(nameof(Language));
        OnPropertyChanged(nameof(Theme));
    }

    private void NotifyCommandsCanExecuteChanged()
    {
        (SendCommand as IRelayCommand)?.RaiseCanExecuteChanged();
        (CheckAllCommand as IRelayCommand)?.RaiseCanExecuteChanged();
        (CopyCommand as IRelayCommand)?.RaiseCanExecuteChanged();
        (ClearCommand as IRelayCommand)?.RaiseCanExecuteChanged();
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns whether the value changed, so setters can run their side effects, such as a session
    /// reset or command refresh, only on a real change.
    /// </summary>
    private bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
