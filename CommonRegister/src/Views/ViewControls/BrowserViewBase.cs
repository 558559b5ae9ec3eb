using CommonRegister.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonRegister.Views.ViewControls
{
    /// <summary>
    /// Base of the embedded web page: it keeps the address and handles refresh, support and buy.
    /// </summary>
    public abstract class BrowserViewBase : UserControl
    {
        protected string _url;

        public abstract void OpenUrl(string url);

        protected abstract void BrowserInvokeScript(string scriptName, object[] param);

        protected void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            OpenUrl(_url);
        }

        protected void TextBlock_Support_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonUrlAction.OnJumpLink(EnumLinkType.Support);
        }

        protected void TextBlock_Buy_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonUrlAction.OnJumpLink(EnumLinkType.buy);
        }
    }
}
