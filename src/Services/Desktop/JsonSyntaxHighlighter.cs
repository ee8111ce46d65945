/*
 * Fills a RichTextBlock with a single coloured paragraph built from the given text, using a light
 * palette for ElementTheme.Light and a dark one otherwise. Empty text leaves one empty paragraph,
 * and text over the length cap is shown as one plain run with a note. Text that starts with an
 * HTTP verb is split into a request line, header lines and an optional body. The body, or any
 * other text, goes to a single left-to-right JSON scanner. The scanner emits whitespace runs,
 * strings, numbers, true/false/null and single punctuation characters in order, so the runs joined
 * together reproduce the input exactly.
 */
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;

namespace ApiChecker.Services;

/// <summary>
/// Простая подсветка JSON/HTTP: свои цвета, согласованная высота строки.
/// </summary>
public static class JsonSyntaxHighlighter
{
    /// <summary>
    /// Above this many characters, tokenizing is skipped and only the first MaxHighlightLength
    /// characters are shown, uncoloured.
    /// </summary>
    private const int MaxHighlightLength = 150_000;

    public static void Apply(RichTextBlock target, string text, ElementTheme theme)
    {
        // Clearing first makes each call replace the previous content rather than append to it.
        target.Blocks.Clear();

        var paragraph = new Paragraph
        {
            LineHeight = 20
        };

        // Any theme other than Light, including Default, gets the dark palette.
        var colors = JsonSyntaxColors.For(theme);

        if (string.IsNullOrEmpty(text))
        {
            // Even empty input adds a paragraph, so the target always ends up with exactly one
            // block.
            target.Blocks.Add(paragraph);
            return;
        }

        if (text.Length > MaxHighlightLength)
        {
            // For example, a 200,000-character text shows its first 150,000 characters, then a
            // note with both counts formatted with group separators for the current culture.
            paragraph.Inlines.Add(CreateRun(
                text[..MaxHighlightLength] + Environment.NewLine +
                $"... (показано {MaxHighlightLength:N0} из {text.Length:N0} символов)",
                colors.Text));
            target.Blocks.Add(paragraph);
            return;
        }

        if (IsHttpRequestPreview(text))
            HighlightHttpRequest(paragraph, text, colors);
        else
            HighlightJson(paragraph, text, colors);

        target.Blocks.Add(paragraph);
    }

    /// <summary>
    /// The match ignores case and needs a trailing space, so "get /x" counts but "GET" alone or
    /// "HEAD /x" does not.
    /// </summary>
    private static bool IsHttpRequestPreview(string text) =>
        text.StartsWith("POST ", StringComparison.OrdinalIgnoreCase) ||
        text.StartsWith("GET ", StringComparison.OrdinalIgnoreCase) ||
        text.StartsWith("PUT ", StringComparison.OrdinalIgnoreCase) ||
        text.StartsWith("DELETE ", StringComparison.OrdinalIgnoreCase) ||
        text.StartsWith("PATCH ", StringComparison.OrdinalIgnoreCase);

    private static void HighlightHttpRequest(Paragraph paragraph, string text, JsonSyntaxColors colors)
    {
        // The text is split at most once at the first blank line, so the body may hold further
        // blank lines. CRLF text contains no "\n\n", so all of it is treated as head lines and
        // keeps its '\r' characters.
        var sections = text.Split("\n\n", 2);
        var head = sections[0].Split('\n');

        for (var i = 0; i < head.Length; i++)
        {
            // Split removed the line breaks, so they are put back between lines to keep the text
            // intact.
            if (i > 0)
                paragraph.Inlines.Add(CreateRun("\n", colors.Text));

            var line = head[i];
            if (i == 0)
            {
                HighlightHttpRequestLine(paragraph, line, colors);
                continue;
            }

            // For "Content-Type: application/json", "Content-Type:" gets the header colour and "
            // application/json" plain text. A line with no colon, or one starting with a colon,
            // stays plain.
            var colon = line.IndexOf(':');
            if (colon > 0)
            {
                paragraph.Inlines.Add(CreateRun(line[..(colon + 1)], colors.Header));
                paragraph.Inlines.Add(CreateRun(line[(colon + 1)..], colors.Text));
            }
            else
            {
                paragraph.Inlines.Add(CreateRun(line, colors.Text));
            }
        }

        if (sections.Length <= 1)
            return;

        // This restores the blank line consumed by the split before the body is scanned as JSON.
        paragraph.Inlines.Add(CreateRun("\n\n", colors.Text));
        HighlightJson(paragraph, sections[1], colors);
    }

    private static void HighlightHttpRequestLine(Paragraph paragraph, string line, JsonSyntaxColors colors)
    {
        var spaceIndex = line.IndexOf(' ');
        // A missing space or a leading space leaves the whole line plain. Otherwise, in "POST
        // /items HTTP/1.1", "POST" is keyword-coloured and everything after the first space,
        // version included, is URL-coloured.
        if (spaceIndex <= 0)
        {
            paragraph.Inlines.Add(CreateRun(line, colors.Text));
            return;
        }

        paragraph.Inlines.Add(CreateRun(line[..spaceIndex], colors.Keyword));
        paragraph.Inlines.Add(CreateRun(" ", colors.Text));
        paragraph.Inlines.Add(CreateRun(line[(spaceIndex + 1)..], colors.Url));
    }

    private static void HighlightJson(Paragraph paragraph, string text, JsonSyntaxColors colors)
    {
        var index = 0;
        while (index < text.Length)
        {
            // Each branch advances the index by at least one character, so the loop always
            // terminates.
            var current = text[index];

            if (char.IsWhiteSpace(current))
            {
                var start = index;
                while (index < text.Length && char.IsWhiteSpace(text[index]))
                    index++;
                paragraph.Inlines.Add(CreateRun(text[start..index], colors.Text));
                continue;
            }

            if (current == '"')
            {
                var stringStart = index;
                // The string run includes both quotes. It is coloured as a key when the next
                // non-whitespace character is ':'.
                index = ReadJsonStringEnd(text, index);
                var literal = text[stringStart..index];
                var isKey = IsJsonKey(text, index);
                paragraph.Inlines.Add(CreateRun(literal, isKey ? colors.Key : colors.String));
                continue;
            }

            if (IsNumberStart(text, index))
            {
                var numberStart = index;
                index = ReadNumberEnd(text, index);
                paragraph.Inlines.Add(CreateRun(text[numberStart..index], colors.Number));
                continue;
            }

            if (TryReadKeyword(text, index, out var keywordLength))
            {
                paragraph.Inlines.Add(CreateRun(text[index..(index + keywordLength)], colors.Keyword));
                index += keywordLength;
                continue;
            }

            // Any other character becomes its own punctuation run, including braces, commas,
            // colons, a lone '-' and the letters of unrecognised words.
            paragraph.Inlines.Add(CreateRun(current.ToString(), colors.Punctuation));
            index++;
        }
    }

    private static int ReadJsonStringEnd(string text, int start)
    {
        // A backslash skips the following character, so \" does not close the string. An
        // unterminated string runs to the end of the text.
        var index = start + 1;
        while (index < text.Length)
        {
            if (text[index] == '\\')
            {
                index += 2;
                continue;
            }

            if (text[index] == '"')
                return index + 1;

            index++;
        }

        // This also covers a trailing backslash that pushes the index past the end.
        return text.Length;
    }

    private static bool IsJsonKey(string text, int indexAfterString)
    {
        var i = indexAfterString;
        while (i < text.Length && char.IsWhiteSpace(text[i]))
            i++;
        return i < text.Length && text[i] == ':';
    }

    /// <summary>
    /// A '-' counts only when a digit follows it.
    /// </summary>
    private static bool IsNumberStart(string text, int index) =>
        char.IsDigit(text[index]) || (text[index] == '-' && index + 1 < text.Length && char.IsDigit(text[index + 1]));

    private static int ReadNumberEnd(string text, int start)
    {
        var index = start;
        if (text[index] == '-')
            index++;

        // The scan is greedy and ignores order. In "-12.5e+3," it stops before the comma, and
        // "1-2" becomes one number run.
        while (index < text.Length &&
               (char.IsDigit(text[index]) || text[index] is '.' or '-' or '+' or 'e' or 'E'))
        {
            index++;
        }

        return index;
    }

    private static bool TryReadKeyword(string text, int index, out int length)
    {
        foreach (var keyword in new[] { "true", "false", "null" })
        {
            if (index + keyword.Length <= text.Length &&
                text.AsSpan(index, keyword.Length).Equals(keyword, StringComparison.Ordinal))
            {
                // Text edges count as '\0', a boundary. Requiring non-alphanumeric neighbours
                // rejects matches inside words such as "nullable" or "true1".
                var before = index > 0 ? text[index - 1] : '\0';
                var after = index + keyword.Length < text.Length ? text[index + keyword.Length] : '\0';
                if (!char.IsLetterOrDigit(before) && !char.IsLetterOrDigit(after))
                {
                    length = keyword.Length;
                    return true;
                }
            }
        }

        length = 0;
        return false;
    }

    /// <summary>
    /// Each run gets its own new brush.
    /// </summary>
    private static Run CreateRun(string text, Windows.UI.Color color) => new()
    {
        Text = text,
        Foreground = new SolidColorBrush(color)
    };

    /// <summary>
    /// The positional order of these eight colours must match the argument order in the Light and
    /// Dark constructors.
    /// </summary>
    private readonly record struct JsonSyntaxColors(
        Windows.UI.Color Text,
        Windows.UI.Color Key,
        Windows.UI.Color String,
        Windows.UI.Color Number,
        Windows.UI.Color Keyword,
        Windows.UI.Color Punctuation,
        Windows.UI.Color Header,
        Windows.UI.Color Url)
    {
        public static JsonSyntaxColors For(ElementTheme theme) =>
            theme == ElementTheme.Light ? Light : Dark;

        /// <summary>
        /// Light and Dark are expression-bodied properties, so each access builds a new value.
        /// </summary>
        private static JsonSyntaxColors Light => new(
            Windows.UI.Color.FromArgb(255, 0x24, 0x24, 0x24),
            Windows.UI.Color.FromArgb(255, 0x04, 0x51, 0xA5),
            Windows.UI.Color.FromArgb(255, 0xA3, 0x15, 0x15),
            Windows.UI.Color.FromArgb(255, 0x09, 0x86, 0x58),
            Windows.UI.Color.FromArgb(255, 0x00, 0x00, 0xFF),
            Windows.UI.Color.FromArgb(255, 0x24, 0x24, 0x24),
            Windows.UI.Color.FromArgb(255, 0x00, 0x66, 0x99),
            Windows.UI.Color.FromArgb(255, 0x09, 0x86, 0x58));

        private static JsonSyntaxColors Dark => new(
            Windows.UI.Color.FromArgb(255, 0xD4, 0xD4, 0xD4),
            Windows.UI.Color.FromArgb(255, 0x9C, 0xDC, 0xFE),
            Windows.UI.Color.FromArgb(255, 0xCE, 0x91, 0x78),
            Windows.UI.Color.FromArgb(255, 0xB5, 0xCE, 0xA8),
            Windows.UI.Color.FromArgb(255, 0x56, 0x9C, 0xD6),
            Windows.UI.Color.FromArgb(255, 0xD4, 0xD4, 0xD4),
            Windows.UI.Color.FromArgb(255, 0x9C, 0xDC, 0xFE),
            Windows.UI.Color.FromArgb(255, 0x4E, 0xC9, 0xB0));
    }
}
