// Stand-in for the vendor UI library's dispatcher helper (TS.UI.Presentations.DispatcherHelper):
// runs an action on the UI thread, at once when already there, else queued.
using System;
using System.Windows;
using System.Windows.Threading;

namespace TS.UI.Presentations
{
    public static class DispatcherHelper
    {
        public static void CheckBeginInvokeOnUI(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
