/*
 * Edits the app's language, theme, app ID and client secret in a dialog, and writes them to the
 * shared MainViewModel only when Save is clicked. The constructor fills the two combo boxes from
 * LocalizationService and the two text fields from the view model. While the dialog is open it
 * listens to the static LanguageChanged event and re-applies its labels. Save copies the
 * selections into the view model, switches the language, applies the theme on the owner window,
 * persists the settings and refreshes the owner's text.
 */
using ApiChecker.Models;
using ApiChecker.Services;
using ApiChecker.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace ApiChecker.Views;

public sealed partial class SettingsDialog : ContentDialog
{
    private readonly MainViewModel _viewModel;
    private readonly MainWindow _owner;
    /// <summary>
    /// Starts as the view model's value and is replaced only by a valid selection in
    /// SaveButton_Click.
    /// </summary>
    private AppLanguage _draftLanguage;
    private AppThemePreference _draftTheme;

    public SettingsDialog(MainViewModel viewModel, MainWindow owner)
    {
        InitializeComponent();
        _viewModel = viewModel;
        _owner = owner;
        _draftLanguage = viewModel.Language;
        _draftTheme = viewModel.Theme;

        PopulateCombos();
        AppIdBox.Text = viewModel.AppId;
        ClientSecretBox.Password = viewModel.ClientSecret;
        ApplyLocalizedText();

        LocalizationService.LanguageChanged += OnLanguageChanged;
        // The event is static, so without this unsubscription it would keep a closed dialog
        // reachable and keep updating it.
        Closed += (_, _) => LocalizationService.LanguageChanged -= OnLanguageChanged;
    }

    private void PopulateCombos()
    {
        LanguageComboBox.Items.Clear();
        foreach (var (language, label) in LocalizationService.GetLanguageOptions())
        {
            LanguageComboBox.Items.Add(new ComboBoxItem { Content = label, Tag = language });
        }

        ThemeComboBox.Items.Clear();
        foreach (var (theme, label) in LocalizationService.GetThemeOptions())
        {
            ThemeComboBox.Items.Add(new ComboBoxItem { Content = label, Tag = theme });
        }

        // Selection comes from the draft values, not from the view model, so a rebuild shows what
        // the dialog has kept.
        SelectComboItem(LanguageComboBox, _draftLanguage);
        SelectComboItem(ThemeComboBox, _draftTheme);
    }

    private static void SelectComboItem(ComboBox comboBox, object value)
    {
        for (var i = 0; i < comboBox.Items.Count; i++)
        {
            // Equals compares the boxed enum tags by value. If nothing matches, the previous
            // selection stays.
            if (comboBox.Items[i] is ComboBoxItem item && Equals(item.Tag, value))
            {
                comboBox.SelectedIndex = i;
                return;
            }
        }
    }

    private void ApplyLocalizedText()
    {
        Title = LocalizationService.T("Settings.Title");
        LanguageLabel.Text = LocalizationService.T("Settings.Language");
        ThemeLabel.Text = LocalizationService.T("Settings.Theme");
        DeveloperDataLabel.Text = LocalizationService.T("Settings.DeveloperData");
        AppIdLabel.Text = LocalizationService.T("Settings.AppId");
        ClientSecretLabel.Text = LocalizationService.T("Settings.ClientSecret");
        SaveAndForgetButton.Content = LocalizationService.T("Settings.SaveAndForget");
        SaveButton.Content = LocalizationService.T("Settings.Save");
        CancelButton.Content = LocalizationService.T("Settings.Cancel");

        // Rebuilding the items resets the selection, so the current indices are saved first and
        // restored afterwards. This assumes the options come back in the same order each time.
        var langIndex = LanguageComboBox.SelectedIndex;
        var themeIndex = ThemeComboBox.SelectedIndex;
        PopulateCombos();
        if (langIndex >= 0)
        {
            LanguageComboBox.SelectedIndex = langIndex;
        }

        if (themeIndex >= 0)
        {
            ThemeComboBox.SelectedIndex = themeIndex;
        }
    }

    private void OnLanguageChanged() => ApplyLocalizedText();

    private void SaveAndForgetButton_Click(object sender, RoutedEventArgs e)
    {
        AppIdBox.Text = string.Empty;
        ClientSecretBox.Password = string.Empty;
        _viewModel.ClearDeveloperData();
        AppLogger.Info("Данные разработчика очищены (забыть).");
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        // If there is no selection, or the tag is not an AppLanguage, the draft opened with is
        // saved unchanged.
        if (LanguageComboBox.SelectedItem is ComboBoxItem languageItem && languageItem.Tag is AppLanguage language)
        {
            _draftLanguage = language;
        }

        if (ThemeComboBox.SelectedItem is ComboBoxItem themeItem && themeItem.Tag is AppThemePreference theme)
        {
            _draftTheme = theme;
        }

        _viewModel.Language = _draftLanguage;
        _viewModel.Theme = _draftTheme;
        _viewModel.AppId = AppIdBox.Text;
        _viewModel.ClientSecret = ClientSecretBox.Password;

        // The language and theme are applied before SaveSettings, and the owner's text is
        // refreshed after it.
        LocalizationService.SetLanguage(_viewModel.Language);
        _owner.ApplyTheme(_viewModel.Theme);
        _viewModel.SaveSettings();
        _owner.ApplyLocalization();
        Hide();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) => Hide();
}
