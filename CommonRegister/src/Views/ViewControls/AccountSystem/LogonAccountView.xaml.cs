/*
 * Drives the log-on form: it checks the email and password fields, sends trimmed credentials to
 * the shared LogonAccountViewModel, and reacts when that model reports back. The constructor
 * styles the form, disables the log-on button and hooks focus handlers. Those handlers clear a
 * field's error when it gains focus and check it again when it loses focus. Logon_Click runs the
 * same checks, shows a busy button and starts a stopwatch. OnViewShowResult only handles results
 * carrying this model's ViewData: it restores the button, records analytics, then opens the
 * success view, shows a network popup or fills in the error lines.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using CommonRegister.HelpersInternal;
using CommonRegister.ViewModels.NewRegister;
using CommonRegister.Enums;
using CommonRegister.Models;
using CommonRegister.Helpers;
using System.Diagnostics;

namespace CommonRegister.Views.ViewControls.AccountSystem
{
    public partial class LogonAccountView : ViewControlBase
    {
        /// <summary>
        /// Message passed in by the caller and shown as a success popup in OnViewLoad; blank or
        /// whitespace means no popup.
        /// </summary>
        private String _toastMsg = String.Empty;
        /// <summary>
        /// Shared instance whose ViewData is both this view's DataContext and the identity checked
        /// in OnViewShowResult.
        /// </summary>
        private LogonAccountViewModel _vm = LogonAccountViewModel.Instance;

        /// <summary>
        /// Measures the time from a log-on request to its successful result, for analytics.
        /// </summary>
        Stopwatch sw = new Stopwatch();
        public LogonAccountView(string toastmsg = "")
        {
            InitializeComponent();
            _toastMsg = toastmsg;

            cp.Content = ResourceDictionaryHelper.LogonBanner;
            imgLogo.Source = new BitmapImage(new Uri(ResourceDictionaryHelper.IconPath, UriKind.RelativeOrAbsolute));
            txtTitle.Foreground = ResourceDictionaryHelper.TextBrush;
            ResetTexts();
            // Stays disabled until Text_Changed sees text in both fields.
            btnlogon.IsEnabled = false;

            var brush = ViewHelper.GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.6);
            txtForgotPassword.Foreground = brush;
            txtRegister.Foreground = brush;

            this.txtEmail.LostFocus += TxtEmail_LostFocus;
            this.cpb_password.LostFocus += Txtpsw_LostFocus;
            this.txtEmail.GotFocus += TxtEmail_GotFocus;
            this.cpb_password.GotFocus += Psw_GotFocus;

            this.DataContext = _vm.ViewData;

            this.txtEmail.Focus();
        }
        /// <summary>
        /// Gives both inputs a border brush at 30% text opacity and clears the email, password and
        /// server error lines.
        /// </summary>
        private void ResetTexts()
        {
            var brush = ViewHelper.GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.3);
            txtEmail.BorderBrush = brush;
            CommonAttachedHelper.SetForeDisableBrush(txtEmail, brush);
            cpb_password.BorderBrush = brush;
            CommonAttachedHelper.SetDisableBrush(cpb_password, brush);

            txtpswError.Text = "";
            txtEmailError.Text = "";
            txtServerError.Text = "";
        }
        private void TxtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewHelper.ReSetErrorState(txtEmail, txtEmailError, txtServerError);
        }

        private void Psw_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewHelper.ReSetErrorState(cpb_password, txtpswError, txtServerError);
        }

        private void Txtpsw_LostFocus(object sender, RoutedEventArgs e)
        {
            // The check's int result is cast to EnumResultType, and SetErrorState is given only
            // the two password codes, so this field shows only password errors.
            int result = ViewHelper.CheckPassword(cpb_password.Password.Trim(), "");

            ViewHelper.SetErrorState(cpb_password, txtpswError, (EnumResultType)result, true, EnumResultType.PasswordEmpty, EnumResultType.PasswordInputError);
        }

        private void TxtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            int result = ViewHelper.CheckEmail(txtEmail.Text.Trim());
            ViewHelper.SetErrorState(txtEmail, txtEmailError, (EnumResultType)result, true, EnumResultType.EmailEmpty, EnumResultType.EmailInputError);
        }

        private void Text_Changed(object sender, RoutedEventArgs e)
        {
            // Tests the raw text, so whitespace alone enables the button; Logon_Click validates
            // and sends trimmed values.
            btnlogon.IsEnabled = !String.IsNullOrEmpty(txtEmail.Text) && !String.IsNullOrEmpty(cpb_password.Password);
        }

        private void Logon_Click(object sender, RoutedEventArgs e)
        {
            ViewHelper.ReSetErrorState(txtEmail, txtEmailError, txtServerError);

            // Called directly with null arguments, which neither handler reads, so both fields are
            // checked even if the user never left them.
            TxtEmail_LostFocus(null, null);
            Txtpsw_LostFocus(null, null);

            btnlogon.Content = ViewHelper.GetResource("ComRg_Text_Logining");
            btnlogon.ButtonImageVisibility = Visibility.Visible;
            // No second log-on while this one is pending; its result enables the button again.
            btnlogon.IsEnabled = false;

            // Sends trimmed values, so leading or trailing spaces never reach the model.
            _vm.Logon(txtEmail.Text.Trim(), cpb_password.Password.Trim());
            // Restart times this attempt alone.
            sw.Restart();
        }

        private void ClickToSignup_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CommonUrlAction.OnGACollect("Login", "GoRegister", "");
            RegisterWithoutWrapperHelper.ShowSignuporChangePasswordView(false);
        }

        private void ResetPassword_Click(object sender, RoutedEventArgs e)
        {
            CommonUrlAction.OnGACollect("Login", "GoFindPassword", "");
            RegisterWithoutWrapperHelper.ShowSignuporChangePasswordView(true);
        }

        protected override void OnViewLoad()
        {
            CommonUrlAction.OnGACollect("Login", "StartLogin", "");

            if (!string.IsNullOrWhiteSpace(_toastMsg))
                pop.Show(IconType.Success, _toastMsg);
        }

        private void View_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only logs the sizes, to help diagnose layout.
            LogHelper.WriteLog($"viewControl Height: {(sender as ViewControlBase).ActualHeight}");
            LogHelper.WriteLog($"gridContent Height: {gridContent.ActualHeight}");
        }

        internal override void OnViewShowResult(EnumResultType result, ViewDataBase operateResultInfo)
        {
            // Results for any other ViewData object are ignored.
            if (operateResultInfo != this._vm.ViewData)
                return;

            // Log-out results, such as the one LogonResultView causes after a failed log-on, leave
            // this form untouched.
            if (operateResultInfo.CurrentOperate == EnumCommonRegisterOperateType.LogOut)
                return;



            btnlogon.Content = ViewHelper.GetResource("ComRg_Text_Log_in");
            btnlogon.ButtonImageVisibility = Visibility.Collapsed;
            // Works out the enabled state again from the current fields, instead of simply turning
            // the button back on.
            Text_Changed(null, null);


            if (result == EnumResultType.Success)
            {
                sw.Stop();
                // Converts to seconds; for example, 1534 ms becomes 1.534 and is sent as "1.53".
                var timeCost = sw.ElapsedMilliseconds / 1000d;
                CommonUrlAction.OnGACollect("Login", "LoginSuccess", timeCost.ToString("f2"));
            }
            else
            {

                // Failures are reported by the enum member's name.
                CommonUrlAction.OnGACollect("Login", "LoginFail", result.ToString());
            }

            if (result == EnumResultType.Success)
            {
                // Success goes to the result view, so no field errors are set.
                RegisterWithoutWrapperHelper.ShowLogonResultView(true);
                return;
            }

            if (result == EnumResultType.NetworkError)
            {
                // Network errors appear only as a popup; the field error lines stay unchanged.
                pop.Show(IconType.Failed, ViewHelper.GetResource("ComRg_Text_Network_error_please_try_again_later"));
                return;
            }
            // 传值数组
            ViewHelper.SetErrorState(txtEmail, txtEmailError, result, true,
                EnumResultType.EmailEmpty, EnumResultType.EmailInputError, EnumResultType.EmailNotExist);

            // The server line gets text from GetErrorString, given the same field-level codes that
            // the field checks use.
            txtServerError.Text = ViewHelper.GetErrorString(result, false,
                            EnumResultType.PasswordEmpty, EnumResultType.PasswordInputError, EnumResultType.EmailEmpty,
                            EnumResultType.EmailInputError, EnumResultType.EmailNotExist);
        }
    }
}
