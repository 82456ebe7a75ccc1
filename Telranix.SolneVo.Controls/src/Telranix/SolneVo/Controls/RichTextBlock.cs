/*
 * Turns a string into TextBlock inlines. RichText and RecognizesMarkdown share one change
 * callback, which rebuilds Inlines from scratch. In plain mode the whole string becomes a single
 * Run. In markdown mode a regex cuts it into plain Runs and Runs wrapped in Bold or Italic, kept
 * in text order.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A text block showing <see cref="RichText"/>; with <see cref="RecognizesMarkdown"/> set,
    /// **bold** and *italic* spans are rendered as such.
    /// </summary>
    public class RichTextBlock : TextBlock
    {
        public static readonly DependencyProperty RichTextProperty = DependencyProperty.Register(
            nameof(RichText), typeof(string), typeof(RichTextBlock), new PropertyMetadata(null, OnRichTextChanged));

        public static readonly DependencyProperty RecognizesMarkdownProperty = DependencyProperty.Register(
            nameof(RecognizesMarkdown), typeof(bool), typeof(RichTextBlock), new PropertyMetadata(false, OnRichTextChanged));

        /// <summary>
        /// The double-star alternative is tried first, so **x** becomes bold rather than italic
        /// around *x*. The lazy .+? stops at the nearest closing marker and needs at least one
        /// character, so a bare ** or an unmatched * stays literal. Spans don't nest: in **a *b*
        /// c** the inner stars stay literal inside the bold Run. Because . skips newlines, no span
        /// crosses a line break.
        /// </summary>
        private static readonly Regex MarkdownSpan = new Regex(@"\*\*(.+?)\*\*|\*(.+?)\*");

        public string RichText
        {
            get => (string)GetValue(RichTextProperty);
            set => SetValue(RichTextProperty, value);
        }

        public bool RecognizesMarkdown
        {
            get => (bool)GetValue(RecognizesMarkdownProperty);
            set => SetValue(RecognizesMarkdownProperty, value);
        }

        private static void OnRichTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RichTextBlock)d).UpdateInlines();
        }

        private void UpdateInlines()
        {
            // Clearing first keeps repeated changes from piling up inlines, and a null or empty
            // RichText leaves the block empty.
            Inlines.Clear();
            string richText = RichText;
            if (string.IsNullOrEmpty(richText))
            {
                return;
            }
            if (!RecognizesMarkdown)
            {
                Inlines.Add(new Run(richText));
                return;
            }
            // index marks the end of the last consumed match, and the text between matches becomes
            // plain Runs. Example: "a **b** c" yields Run "a ", Bold "b" and then Run " c" (index
            // 7 < length 9).
            int index = 0;
            foreach (Match match in MarkdownSpan.Matches(richText))
            {
                if (match.Index > index)
                {
                    Inlines.Add(new Run(richText.Substring(index, match.Index - index)));
                }
                // Group 1 succeeds only for the double-star alternative; otherwise group 2 holds
                // the italic text.
                if (match.Groups[1].Success)
                {
                    Inlines.Add(new Bold(new Run(match.Groups[1].Value)));
                }
                else
                {
                    Inlines.Add(new Italic(new Run(match.Groups[2].Value)));
                }
                index = match.Index + match.Length;
            }
            if (index < richText.Length)
            {
                Inlines.Add(new Run(richText.Substring(index)));
            }
        }
    }
}
