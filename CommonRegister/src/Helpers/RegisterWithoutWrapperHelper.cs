/*
 * Each Show* method builds a fresh view and passes it to ShowView, which reuses the single cached
 * window or creates one. The window's Closed handler clears the cache so the next call builds a
 * new window, since a closed WPF window cannot be shown again.
 */
using CommonRegister.Views.ViewControls.AccountSystem;
using System.Windows;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// Shows the account views, one at a time, in the account window; the window is made when
    /// the first view is shown and forgotten when it closes.
    /// </summary>
    static class RegisterWithoutWrapperHelper
    {
        private static Window _window;

        internal static void ShowLogonView(string toastMsg)
        {
            ShowView(new LogonAccountView(toastMsg));
        }

        internal static void ShowLogonResultView(bool isSuccess)
        {
            ShowView(new LogonResultView(isSuccess));
        }

        internal static void ShowSignuporChangePasswordView(bool isChangePassword)
        {
            ShowView(new SignupAccountView(isChangePassword));
        }

        internal static void ShowAccountInfoView()
        {
            ShowView(new AccountInfoView());
        }

        internal static void CloseRegisterWin()
        {
            _window?.Close();
        }

        private static void ShowView(UIElement view)
        {
            if (_window == null)
            {
                _window = new Window
                {
                    Title = ResourceDictionaryHelper.ProductInfo?.ProductName,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    MinWidth = 420,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // Without this reset, a later ShowView would call Show on the closed window and
                // throw.
                _window.Closed += (sender, e) => _window = null;
            }
            // Replacing Content drops the previous view; Show on a visible window changes nothing,
            // and Activate brings it forward.
            _window.Content = view;
            _window.Show();
            _window.Activate();
        }
    }
}
