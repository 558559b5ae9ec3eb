// Stand-in for the vendor UI library's page frame (TS.UI.Controls.ModernFrame): a ContentControl that
// handles the WPF routed commands NavigationCommands.GoToPage and BrowseBack. Their parameter is the
// pack URI of a page; BrowseBack without one goes to the previous page. Each page is loaded once with
// Application.LoadComponent and shown again on every later visit, earlier pages are kept in a
// history, Navigating lets the owner cancel a change of page, and Navigated tells it that a new page
// is shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TS.UI.Controls
{
    public class ModernFrame : ContentControl
    {
        private readonly List<string> history = new List<string>();
        private readonly Dictionary<string, object> pages = new Dictionary<string, object>();
        private string currentUri;

        public event EventHandler<CancelEventArgs> Navigating;
        public event EventHandler Navigated;

        public ModernFrame()
        {
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, (sender, e) => Navigate(e.Parameter as string, false)));
            this.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, OnBrowseBack));
        }

        private void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
        {
            string uri = e.Parameter as string;
            if (string.IsNullOrEmpty(uri))
            {
                if (history.Count == 0)
                {
                    return;
                }
                uri = history[history.Count - 1];
            }
            Navigate(uri, true);
        }

        /// <summary>
        /// Going forward puts the current page on the history; going back to a page in the history
        /// drops it and every page after it.
        /// </summary>
        private void Navigate(string uri, bool back)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return;
            }
            CancelEventArgs args = new CancelEventArgs();
            Navigating?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            if (!pages.TryGetValue(uri, out object page))
            {
                page = Application.LoadComponent(new Uri(uri, UriKind.Relative));
                pages[uri] = page;
            }
            if (back)
            {
                int index = history.LastIndexOf(uri);
                if (index >= 0)
                {
                    history.RemoveRange(index, history.Count - index);
                }
            }
            else if (currentUri != null)
            {
                history.Add(currentUri);
            }
            currentUri = uri;
            this.Content = page;
            Navigated?.Invoke(this, EventArgs.Empty);
        }
    }
}
