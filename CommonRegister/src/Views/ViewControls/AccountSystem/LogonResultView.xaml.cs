/*
 * Shows the outcome of a log-on: a success banner and title, or a failure banner with an
 * explanation and a contact link. In the failure case the constructor records a LoginException
 * event and calls LogOut on the shared LogonAccountViewModel. LogonAccountView ignores the log-out
 * result that comes back.
 */
using CommonRegister.Helpers;
using CommonRegister.ViewModels.NewRegister;
using System.Windows;
using CommonRegister.Controls;

namespace CommonRegister.Views.ViewControls.AccountSystem
{
    /// <summary>
    /// LogonResultView.xaml 的交互逻辑
    /// </summary>
    public partial class LogonResultView : ViewControlBase
    {
        public LogonResultView(bool isSuccess = true)
        {
            InitializeComponent();

            txtTitle.Foreground = ResourceDictionaryHelper.TextBrush;
            var brush = HelpersInternal.ViewHelper.GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.8);
            txtNotHaveAccount.Foreground = brush;

            if (isSuccess)
            {
                cp.Content = ResourceDictionaryHelper.LogonSuccessBanner;
                txtTitle.Text = HelpersInternal.ViewHelper.GetResource("ComRg_Text_Login_successfully");
            }
            else
            {
                cp.Content = ResourceDictionaryHelper.LogonFailedBanner;
                txtTitle.Text = HelpersInternal.ViewHelper.GetResource("ComRg_Text_Login_failed_");
                // The failure text and the contact link are set only on this path.
                txtNotHaveAccount.Text = HelpersInternal.ViewHelper.GetResource("ComRg_Text_The_number_of_PCs_you_have_logged_into_your_accoun");
                txtRich.DecorationText = HelpersInternal.ViewHelper.GetResource("ComRg_Text_contact_us");
                CommonUrlAction.OnGACollect("Login", "LoginException", "");
                LogonAccountViewModel.Instance.LogOut();
            }
        }

        private void Contactus_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the customer-center link, then records the click.
            CommonUrlAction.OnJumpLink(EnumLinkType.CustomerCenter);
            CommonUrlAction.OnGACollect("Login", "Contact", "");
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            // The Done button closes the hosting window in both the success and the failure case.
            CloseParentWindow();
        }
    }
}
