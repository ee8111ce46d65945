/*
 * Shows JSON text in a scrollable, selectable monospace block and leaves the colouring to
 * JsonSyntaxHighlighter.Apply. A change to the Text dependency property rebuilds the block, and so
 * does a change to the control's actual theme. Each rebuild passes the current text and theme, so
 * the highlighter always works from the theme in effect at that moment.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using ApiChecker.Services;

namespace ApiChecker.Controls;

public sealed class JsonSyntaxViewer : UserControl
{
    /// <summary>
    /// The default is an empty string, and the change callback runs only when a later value differs
    /// from it, so nothing is drawn until Text is set or the theme changes.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(nameof(Text), typeof(string), typeof(JsonSyntaxViewer),
            new PropertyMetadata(string.Empty, OnTextChanged));

    private readonly RichTextBlock _contentBlock;

    public JsonSyntaxViewer()
    {
        var scroll = new ScrollViewer
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        _contentBlock = new RichTextBlock
        {
            IsTextSelectionEnabled = true,
            FontFamily = new FontFamily("Consolas"),
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap
        };

        scroll.Content = _contentBlock;
        Content = scroll;

        ActualThemeChanged += (_, _) => UpdateHighlight();
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is JsonSyntaxViewer viewer)
            viewer.UpdateHighlight();
    }

    private void UpdateHighlight()
    {
        JsonSyntaxHighlighter.Apply(_contentBlock, Text, ActualTheme);
    }
}
