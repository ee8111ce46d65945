/*
 * Maps the stored theme preference onto a root element's RequestedTheme, with System or any other
 * value becoming Default. The window overload does nothing when the window's content is not a
 * FrameworkElement.
 */
using Microsoft.UI.Xaml;
using ApiChecker.Models;

namespace ApiChecker.Services;

public static class ThemeService
{
    public static void ApplyToWindow(Window window, AppThemePreference preference)
    {
        if (window.Content is FrameworkElement root)
            ApplyToRoot(root, preference);
    }

    public static void ApplyToRoot(FrameworkElement root, AppThemePreference preference)
    {
        root.RequestedTheme = preference switch
        {
            AppThemePreference.Light => ElementTheme.Light,
            AppThemePreference.Dark => ElementTheme.Dark,
            _ => ElementTheme.Default
        };

        AppLogger.Info($"Применена тема: {preference}.");
    }
}
