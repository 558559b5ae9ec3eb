// Stand-in for the vendor application framework's dispatcher helper (AppService.Core.Execute): runs an
// action on the UI thread and waits for it.
using System;
using System.Windows;
using System.Windows.Threading;

namespace AppService.Core
{
    public static class Execute
    {
        public static void OnUIThread(Action action)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}
