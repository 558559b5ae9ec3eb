/*
 * A TextBlock that splits its own Text into inline runs, so that each phrase listed in RichTexts
 * becomes its own CtlRichText with its own style and command. GenerateText rebuilds Inlines when
 * Text changes, when the control loads, and, through a dispatcher queue, when the DecorationText
 * of a phrase hooked at load changes. It finds where each phrase lies, masks it out of a working
 * copy, places the remaining pieces in the gaps, then adds every run in order of start position.
 * Each run gets this block's DataContext so its bindings resolve against the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace CommonRegister.Views.ViewControls
{
    public class CtlRichTextBlock : TextBlock
    {
        /// <summary>
        /// A property of this class that hides TextBlock's Text. Setting it rebuilds Inlines
        /// through TextPropertyChangedCallback.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CtlRichTextBlock), new PropertyMetadata(string.Empty, TextPropertyChangedCallback));

        public RichTextCollection RichTexts
        {
            get { return (RichTextCollection)GetValue(RichTextsProperty); }
            set { SetValue(RichTextsProperty, value); }
        }

        public static readonly DependencyProperty RichTextsProperty =
            DependencyProperty.Register("RichTexts", typeof(RichTextCollection), typeof(CtlRichTextBlock), new PropertyMetadata(null));


        public CtlRichTextBlock()
        {
            // Created for each instance, because a default collection in the property metadata
            // would be shared by every block.
            RichTexts = new RichTextCollection();
            Loaded -= RichTextBlock_Loaded;
            Loaded += RichTextBlock_Loaded;
        }

        void RichTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Only phrases already in the collection at load are hooked, so a phrase added later
            // triggers no rebuild when it changes.
            if (RichTexts != null && RichTexts.Count > 0)
            {
                foreach (var richText in RichTexts)
                {
                    richText.DecorationTextChangedEvent -= RichTexts_DecorationTextChangedEvent;
                    richText.DecorationTextChangedEvent += RichTexts_DecorationTextChangedEvent;
                }
            }
            GenerateText();
        }

        private void RichTexts_DecorationTextChangedEvent(object sender, EventArgs e)
        {
            // The rebuild is queued on the application dispatcher at Normal priority instead of
            // running inside the property-change callback.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                GenerateText();
            }));
        }

        /// <summary>
        /// Matches each phrase once, ignoring case under the current culture, masks it with '^',
        /// and fills the gaps between phrase runs with plain Runs.
        /// </summary>
        private void GenerateTextWithPlainRuns()
        {
            try
            {
                var maskedText = Text;
                Dictionary<int, CtlRichText> runDic = new Dictionary<int, CtlRichText>();
                foreach (var item in RichTexts)
                {
                    var decorationStr = item.DecorationText;
                    var index = maskedText.IndexOf(decorationStr, StringComparison.CurrentCultureIgnoreCase);
                    if (index >= 0)
                    {
                        var startIndex = index;
                        var count = decorationStr.Length;
                        item.StartIndex = startIndex;
                        item.Length = count;
                        runDic.Add(startIndex, item);

                        maskedText = maskedText.Remove(startIndex, count);
                        maskedText = maskedText.Insert(startIndex, new string('^', item.DecorationText.Length));
                    }
                }
                if (runDic.Count > 0)
                {
                    runDic = runDic.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
                    Inlines.Clear();
                    for (int i = 0; i < runDic.Count; i++)
                    {
                        var key = runDic.ElementAt(i).Key;
                        if (i == 0)
                        {
                            if (key != 0)
                            {
                                AddRunText(maskedText, 0, key);
                            }
                        }
                        else if (i > 0)
                        {
                            // Worked example: a previous run at 0 with Length 5 and the current
                            // key 9 give a gap that starts at 5 and is 4 long.
                            var startIndex = runDic.ElementAt(i - 1).Key + runDic.ElementAt(i - 1).Value.Length;
                            var count = key - startIndex;
                            AddRunText(maskedText, startIndex, count);
                        }

                        var entry = runDic.ElementAt(i);
                        entry.Value.DataContext = this.DataContext;
                        Inlines.Add(entry.Value);
                        if (i == runDic.Count - 1)
                        {
                            var currentLength = key + entry.Value.Length;
                            if (currentLength < maskedText.Length)
                            {
                                var lastCount = maskedText.Length - currentLength;
                                AddRunText(maskedText, currentLength, lastCount);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The new run's DecorationText is the slice of text at startIndex. No Command is set on
        /// it, so clicking it does nothing.
        /// </summary>
        private CtlRichText NewRichText(string text, int startIndex, int count, bool isDecoration)
        {
            CtlRichText richText = new CtlRichText();
            richText.BeginInit();
            richText.StartIndex = startIndex;
            richText.Length = count;
            richText.DecorationText = text.Substring(startIndex, count);
            richText.EndInit();
            richText.DataContext = this.DataContext;
            return richText;
        }

        private void AddRunText(string text, int startIndex, int count)
        {
            Run run = new Run();
            run.Text = text.Substring(startIndex, count);

            Inlines.Add(run);
        }

        private void GenerateText()
        {
            try
            {
                // Any exception ends the rebuild silently. If it is thrown before Inlines.Clear,
                // the previous inlines stay.
                var maskedText = Text;
                // With no phrase to split at, Split would split at white space, so the text stays whole.
                string[] separators = RichTexts.Select(p => p.DecorationText).Where(d => d != "").ToArray();
                // RemoveEmptyEntries drops the empty strings between adjacent phrases. Example:
                // Text "Read the Terms and Privacy" with phrases "Terms" and "Privacy" gives the
                // pieces "Read the " and " and ".
                string[] pieces = separators.Length == 0 ? new[] { Text } : Text.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<int, CtlRichText> runDic = new Dictionary<int, CtlRichText>();

                foreach (var item in RichTexts)
                {
                    item.DataContext = this.DataContext;
                    // Contains is ordinal and case-sensitive. A phrase that is empty or missing
                    // from Text gets no run, and its StartIndex and Length keep earlier values.
                    if (!string.IsNullOrEmpty(item.DecorationText) && maskedText.Contains(item.DecorationText))
                    {
                        // The search runs on the masked copy, so a phrase contained in an earlier
                        // listed one matches only outside it. In the example, "Terms" starts at 9
                        // and "Privacy" at 19.
                        item.StartIndex = maskedText.IndexOf(item.DecorationText, StringComparison.Ordinal);
                        item.Length = item.DecorationText.Length;
                        // The first occurrence of a phrase gets its run. A run stands in one place
                        // only, so each later one shows as a plain piece. Replace masks them all,
                        // with '\0', which no text holds.
                        runDic.Add(item.StartIndex, item);
                        for (int at = maskedText.IndexOf(item.DecorationText, item.StartIndex + item.Length, StringComparison.Ordinal); at >= 0; at = maskedText.IndexOf(item.DecorationText, at + item.Length, StringComparison.Ordinal))
                        {
                            // These copies have no Command, so only the first occurrence responds
                            // to clicks.
                            runDic.Add(at, NewRichText(Text, at, item.Length, false));
                        }

                        maskedText = maskedText.Replace(item.DecorationText, new string('\0', item.DecorationText.Length));
                    }
                }

                foreach (string p in pieces)
                {
                    // Each piece is placed at its first unmasked occurrence. In the example, "Read
                    // the " lands at 0 and " and " at 14.
                    if (maskedText.Contains(p))
                    {
                        CtlRichText richText = new CtlRichText();
                        richText.BeginInit();
                        richText.StartIndex = maskedText.IndexOf(p, StringComparison.Ordinal);
                        richText.Length = p.Length;
                        richText.DecorationText = p;
                        richText.EndInit();
                        runDic.Add(richText.StartIndex, richText);

                        // Only this occurrence is masked, so an equal piece, or one that it
                        // contains, later in Text finds its own place.
                        maskedText = maskedText.Remove(richText.StartIndex, p.Length).Insert(richText.StartIndex, new string('\0', p.Length));
                    }
                    
                }

                // Sorting by start puts the runs in reading order, which in the example is 0, 9,
                // 14, 19.
                runDic = runDic.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);
                
                Inlines.Clear();
                foreach (var item in runDic)
                {
                    item.Value.DataContext = this.DataContext;
                    Inlines.Add(item.Value);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// With no phrases, the whole Text becomes a single run.
        /// </summary>
        private static void TextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CtlRichTextBlock richTB = d as CtlRichTextBlock;
            if (richTB != null)
            {
                richTB.GenerateText();
            }
        }
    }
}
