/*
 * Shows a string as a sequence of RichText inlines: on first load the RichText inlines declared
 * inside the block are collected as phrases, and GenerateText finds every occurrence of each
 * phrase in Text, fills the gaps with plain RichText pieces and rebuilds Inlines in text order.
 * Changes to Text or to a phrase's DecorationText only restart a one-shot 50 ms timer, whose
 * callback runs GenerateText on the application dispatcher, so a burst of changes leads to one
 * rebuild. The phrase list and the timer are the state shared between these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ReibootForAndroid.Helper;

namespace ReibootForAndroid.Controls
{
    public class RichTextBlock : TextBlock
    {
        /// <summary>
        /// Backed by this class's own TextProperty rather than TextBlock's, so the value is shown
        /// only through the Inlines that GenerateText builds.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(RichTextBlock),
                new PropertyMetadata(string.Empty, TextPropertyChangedCallback));

        /// <summary>
        /// Phrase templates taken from the declared inlines; empty until the first Loaded, so
        /// earlier generations return at once.
        /// </summary>
        protected RichTextCollection RichTexts { get; set; } = new RichTextCollection();

        /// <summary>
        /// AutoReset false makes each Start fire Elapsed once.
        /// </summary>
        protected System.Timers.Timer _timer = new System.Timers.Timer(50) { AutoReset = false };
        public RichTextBlock()
        {
             _timer.Elapsed += OnTimer;


            // Removing before adding keeps a single subscription.
            Loaded -= RichTextBlock_Loaded;
            Loaded += RichTextBlock_Loaded;
        }

        private void Item_DecorationTextChangedEvent(object sender, EventArgs e)
        {
            UpdateGenerate();
        }

        private static void TextPropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var richTextBlock = d as RichTextBlock;
            if (richTextBlock != null)
            {
                richTextBlock.UpdateGenerate();
            }
        }

        private void RichTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // After the first generation Inlines also hold the plain pieces and copies, so the
            // phrases are taken from them on the first load only; the inlines stay when unloaded.
            Loaded -= RichTextBlock_Loaded;
            RichTexts.Clear();
            foreach (var item in Inlines)
            {
                if (item is RichText)
                {
                    RichTexts.Add(item as RichText);
                    (item as RichText).DecorationTextChangedEvent -= Item_DecorationTextChangedEvent;
                    (item as RichText).DecorationTextChangedEvent += Item_DecorationTextChangedEvent;
                }
            }
            GenerateText();
        }

        /// <summary>
        /// For Text "Tap OK then OK" with phrase "OK": the template goes at 4 and a copy at 12,
        /// then the plain pieces "Tap " at 0 and " then " at 6, giving inlines in the order 0, 4,
        /// 6, 12.
        /// </summary>
        public void GenerateText()
        {
            try
            {

                if (RichTexts.Count == 0)
                {
                    return;
                }

                var text = Text ?? string.Empty;
                // Split on the unmasked text, so the pieces are the parts between phrases, in text
                // order.
                var plainPieces = text.Split(RichTexts.Select(p => p.DecorationText).ToArray(), StringSplitOptions.RemoveEmptyEntries);
                Dictionary<int, RichText> runsByIndex = new Dictionary<int, RichText>();
                foreach (var item in RichTexts)
                {
                    if (!string.IsNullOrEmpty(item.DecorationText))
                    {
                        item.Length = item.DecorationText.Length;
                        // Ends because each match is masked below.
                        while (text.Contains(item.DecorationText))
                        {
                            int idx = text.IndexOf(item.DecorationText, StringComparison.Ordinal);
                            // The first occurrence uses the template itself; each later one uses
                            // the object from TransExpV2.Trans, with its own StartIndex.
                            if (runsByIndex.ContainsValue(item))
                            {
                                RichText copy = TransExpV2<RichText, RichText>.Trans(item);
                                copy.StartIndex = idx;
                                runsByIndex.Add(idx, copy);
                            }
                            else
                            {
                                item.StartIndex = idx;
                                runsByIndex.Add(idx, item);

                            }

                            // Overwrite the match with the same number of '\0' characters, which no
                            // text holds, so the next IndexOf finds the following occurrence, later
                            // phrases and pieces cannot match inside it, and all positions stay
                            // aligned with Text.
                            text = text.Remove(idx, item.Length).Insert(idx, new string('\0', item.DecorationText.Length));

                        }
                    }

                }

                // With no phrase in Text, the current Inlines are left as they are.
                if (runsByIndex.Count == 0)
                {
                    return;
                }
                foreach (var plainPiece in plainPieces)
                {
                    // Pieces are masked in text order, so IndexOf finds this piece's own position
                    // rather than an earlier repeat of the same characters.
                    if (text.Contains(plainPiece))
                    {
                        var idx = text.IndexOf(plainPiece, StringComparison.Ordinal);
                        RichText rt = new RichText();
                        rt.BeginInit();
                        rt.StartIndex = idx;
                        rt.Length = plainPiece.Length;
                        rt.DecorationText = plainPiece;
                        rt.EndInit();
                        runsByIndex.Add(rt.StartIndex, rt);
                        text = text.Remove(idx, plainPiece.Length).Insert(idx, new string('\0', plainPiece.Length));
                    }
                }

                // Orders the runs by start position so they are added in the order they appear in
                // Text.
                runsByIndex = runsByIndex.OrderBy(o => o.Key).ToDictionary(o => o.Key, p => p.Value);

                this.Inlines.Clear();

                foreach (var item in runsByIndex)
                {
                    // Gives each run this block's DataContext so bindings on it resolve as they do
                    // for the block.
                    item.Value.DataContext = this.DataContext;
                    this.Inlines.Add(item.Value);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        public void UpdateGenerate()
        {
            // Stopping and starting again restarts the 50 ms countdown, so only the last change in
            // a quick series triggers a rebuild.
            if (_timer.Enabled)
            {
                _timer.Enabled = false;
            }
            _timer.Start();
        }

        protected void OnTimer(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, and Inlines may only be changed on the
            // dispatcher's thread.
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Normal,
                new Action(() =>
                {
                    GenerateText();
                }));
        }
    }
}
