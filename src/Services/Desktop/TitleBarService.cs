/*
 * Extends the app content into the system title bar, registers a XAML element as the title bar,
 * and styles the caption buttons. Configure gets the AppWindow from the window handle, then sets
 * the drag region and the button colours. UpdateDragRegion and ApplyButtonColors are also public
 * so they can be run again, because the drag rectangle is fixed from the window size at the time
 * of the call.
 */
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using ApiChecker.Models;
using WinRT.Interop;

namespace ApiChecker.Services;

public static class TitleBarService
{
    private const int CaptionButtonAreaWidth = 138;

    public static void Configure(Window window, FrameworkElement titleBarElement, AppThemePreference theme)
    {
        var hwnd = WindowNative.GetWindowHandle(window);
        var windowId = Win32Interop.GetWindowIdFromWindow(hwnd);
        var appWindow = AppWindow.GetFromWindowId(windowId);
        var titleBar = appWindow.TitleBar;
        if (titleBar is null)
            return;

        titleBar.ExtendsContentIntoTitleBar = true;
        window.SetTitleBar(titleBarElement);

        UpdateDragRegion(appWindow, titleBar);
        ApplyButtonColors(titleBar, theme, titleBarElement.ActualTheme);
    }

    public static void UpdateDragRegion(AppWindow appWindow, AppWindowTitleBar titleBar)
    {
        var width = appWindow.Size.Width;
        var height = titleBar.Height;
        // A window no wider than the caption button area, or a title bar with no height, leaves
        // the drag rectangles as they were.
        if (width <= CaptionButtonAreaWidth || height <= 0)
            return;

        // The rectangle starts at the left edge and stops CaptionButtonAreaWidth short of the
        // right, so a window 1000 wide gives a strip 862 wide.
        var dragWidth = width - CaptionButtonAreaWidth;
        titleBar.SetDragRectangles(new[]
        {
            new Windows.Graphics.RectInt32(0, 0, dragWidth, height)
        });
    }

    public static void ApplyButtonColors(AppWindowTitleBar titleBar, AppThemePreference theme, ElementTheme elementTheme)
    {
        // Dark and Light preferences decide directly; System follows the element's actual theme.
        var isDark = theme == AppThemePreference.Dark ||
            (theme != AppThemePreference.Light && elementTheme == ElementTheme.Dark);

        var foreground = isDark
            ? Windows.UI.Color.FromArgb(255, 255, 255, 255)
            : Windows.UI.Color.FromArgb(255, 0, 0, 0);
        var hover = isDark
            ? Windows.UI.Color.FromArgb(255, 60, 60, 60)
            : Windows.UI.Color.FromArgb(255, 220, 220, 220);
        var pressed = isDark
            ? Windows.UI.Color.FromArgb(255, 80, 80, 80)
            : Windows.UI.Color.FromArgb(255, 200, 200, 200);
        var inactive = isDark
            ? Windows.UI.Color.FromArgb(255, 160, 160, 160)
            : Windows.UI.Color.FromArgb(255, 120, 120, 120);

        titleBar.ButtonBackgroundColor = Colors.Transparent;
        titleBar.ButtonInactiveBackgroundColor = Colors.Transparent;
        titleBar.ButtonForegroundColor = foreground;
        titleBar.ButtonHoverForegroundColor = foreground;
        titleBar.ButtonPressedForegroundColor = foreground;
        titleBar.ButtonInactiveForegroundColor = inactive;
        titleBar.ButtonHoverBackgroundColor = hover;
        titleBar.ButtonPressedBackgroundColor = pressed;
    }
}
