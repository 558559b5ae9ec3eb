/*
 * Hosts a WebBrowser in a grid of the given height and shows a navigating image, an error image,
 * or the page. OpenUrl stores the URL in _url, shows the navigating grid and starts navigation.
 * LoadCompleted then shows either the page or the error grid, based on the loaded document.
 * objForScript is handed to the page as ObjectForScripting, and BrowserInvokeScript calls script
 * functions in the page by name.
 */
using System;
using System.Windows;

namespace CommonRegister.Views.ViewControls
{
    /// <summary>
    /// WebBrowserView.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserView : BrowserViewBase
    {
        /// <summary>
        /// When no height is given, the web grid is 477 high.
        /// </summary>
        public WebBrowserView(object objForScript = null, double webHeight = 477)
        {
            InitializeComponent();
            gridWeb.Height = webHeight;

            browser.ObjectForScripting = objForScript;

            browser.Navigated += Browser_Navigated;
            browser.LoadCompleted += Browser_LoadCompleted;
        }

        public override void OpenUrl(string url)
        {
            _url = url;

            // The browser is hidden until LoadCompleted decides whether the page or the error grid
            // is shown.
            browser.Visibility = Visibility.Collapsed;
            gridNavigating.Visibility = Visibility.Visible;
            gridNavigateError.Visibility = Visibility.Collapsed;
            img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CommonRegister;component/Resources/Images/navigating.png"));

            // The time appended to the query string makes each open use a different URL so it is not
            // served from cache. Example: "page.html" opened at 14:05:09 becomes
            // "page.html?140509", and "page.html?a=1" becomes "page.html?a=1&140509".
            browser.Navigate(new Uri(url + (url.Contains("?") ? "&" : "?") + DateTime.Now.ToString("HHmmss"), UriKind.RelativeOrAbsolute));
        }

        protected override void BrowserInvokeScript(string scriptName, object[] param)
        {
            browser.InvokeScript(scriptName, param);
        }

        private void Browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on the control's UI thread through its Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Read as dynamic, so nameProp is looked up at run time on the browser's document
                // object.
                dynamic htmlDoc = this.browser.Document;
                // The error grid is shown when there is no document or when nameProp equals either
                // of the two listed titles. Otherwise the browser is made visible.
                if (htmlDoc == null || htmlDoc.nameProp == "无法访问此页" || htmlDoc.nameProp == "导航已取消")
                {
                    browser.Visibility = Visibility.Collapsed;
                    gridNavigating.Visibility = Visibility.Collapsed;
                    gridNavigateError.Visibility = Visibility.Visible;

                    img.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/CommonRegister;component/Resources/Images/navigateError.png"));
                }
                else
                {
                    browser.Visibility = Visibility.Visible;
                }
            }));
        }

        private void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
        }

    }
}
