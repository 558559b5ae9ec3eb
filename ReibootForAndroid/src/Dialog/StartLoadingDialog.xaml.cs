/*
 * Splash window. On load, it shows one of two images depending on toolkit mode and sets the flow
 * direction for "ar-AE". When the progress control loads, a background task steps its value from 1
 * to 100 with a 20 ms pause per step, about two seconds in total. The window then closes itself on
 * the UI thread.
 */
using ReibootForAndroid.Helper;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using TS.UI.Controls;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Interaction logic for StartLoadingDialog.xaml
    /// </summary>
    public partial class StartLoadingDialog : ModernWindow
    {
        public StartLoadingDialog()
        {
            InitializeComponent();
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (StartupParameterHelper.Instance.IsToolkit)
            {
                img2.Visibility = Visibility.Visible;
            }
            else
            {
                img1.Visibility = Visibility.Visible;
            }
            if (AppService.Core.IoC.Get<AppService.Component.ILanguageService>().GetString("CultureName") == "ar-AE")
            {
                this.LoadingMain.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.LoadingMain.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        private void LoadingTime_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                for (int i = 1; i <= 100; i = i + 1)
                {
                    // Invoke is synchronous, so the captured loop variable i is read before the
                    // loop increments it; each step shows its own value.
                    LoadingTime.Dispatcher.Invoke(new Func<double>(() => LoadingTime.Value = i));
                    Thread.Sleep(20);
                }
            }).ContinueWith(p =>
            {
                AppService.Core.Execute.OnUIThread(() => this.Close());
            });
        }
    }
}
