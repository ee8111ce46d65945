/*
 * Maps a bool to Visible or Collapsed, treating null or any non-bool as false. A parameter of
 * "Inverse", in any letter case, flips the value before mapping, and converting back is not
 * supported.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace ApiChecker.Converters;

public sealed class BoolToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var isVisible = value is bool b && b;
        if (parameter is string s && s.Equals("Inverse", StringComparison.OrdinalIgnoreCase))
            isVisible = !isVisible;
        return isVisible ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotSupportedException();
}
