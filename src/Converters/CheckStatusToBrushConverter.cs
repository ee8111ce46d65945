/*
 * Picks a brush from the application resources for a CheckStatus value. Running, Success and Error
 * each have their own resource key, while None, any other enum value and anything that is not a
 * CheckStatus all get InactiveBrush. The brush is looked up anew on each call, and converting back
 * is not supported.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using ApiChecker.Models;

namespace ApiChecker.Converters;

public sealed class CheckStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not CheckStatus status)
            return Application.Current.Resources["InactiveBrush"];

        return status switch
        {
            CheckStatus.Running => Application.Current.Resources["RunningBrush"],
            CheckStatus.Success => Application.Current.Resources["SuccessBrush"],
            CheckStatus.Error => Application.Current.Resources["ErrorBrush"],
            CheckStatus.None => Application.Current.Resources["InactiveBrush"],
            _ => Application.Current.Resources["InactiveBrush"]
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotSupportedException();
}
