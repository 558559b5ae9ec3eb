/*
 * Code-behind for a form that either creates an account or, when constructed with isChangPassword,
 * resets a password; the matching view model, texts and analytics labels are chosen once in the
 * constructor. Each field is validated when it loses focus and has its errors cleared when it
 * gains focus. SetBtnRegisterState enables the submit button only when no error text is shown and
 * all three inputs are filled. Submitting revalidates the fields, disables the button and hands
 * the inputs to the view model's DoAction, while the code button calls GetVertifyCode. Results
 * come back through OnViewProcessEnded, which reports analytics, shows pop-ups or field errors and
 * re-derives the button state.
 */
using CommonRegister.Models.HttpJsons;
using CommonRegister.ViewModels.NewRegister;
using CommonRegister.Helpers;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CommonRegister.Enums;
using CommonRegister.Models;
using CommonRegister.HelpersInternal;

namespace CommonRegister.Views.ViewControls.AccountSystem
{
    /// <summary>
    /// Interaction logic for SignupAccountView.xaml
    /// </summary>
    public partial class SignupAccountView : ViewControlBase
    {
        /// <summary>
        /// Starts as the signup view model; the constructor replaces it in reset mode.
        /// </summary>
        SignupAccountViewModel _vm = new SignupAccountViewModel();

        /// <summary>
        /// Mode-specific texts set by the constructor: the success message passed to the logon
        /// view, and the submit button's idle and busy captions.
        /// </summary>
        string strSuccess = "";
        string btnText = "";
        string btnDisableText = "";
        /// <summary>
        /// Analytics labels; these are the signup values, overwritten with Find, 2 and FindPassword
        /// in reset mode.
        /// </summary>
        string gaHeader = "Register";
        string gaIndex = "1";
        string gaCate = "Register";

        /// <summary>
        /// Signup mode is the default; passing true switches to ResetAccountPasswordViewModel and
        /// starts timing the reset.
        /// </summary>
        public SignupAccountView(bool isChangPassword = false)
        {
            InitializeComponent();
            
            if (isChangPassword)
            {
                cp.Content = ResourceDictionaryHelper.ChangePasswordBanner;
                gridContent.Margin = new Thickness(50, 0, 50, 70);
                rowIcon.Height = new GridLength(98);
                txtTitle.Text = ViewHelper.GetResource("ComRg_Text_Forget_password");
                txtForgotPassword.Visibility = Visibility.Hidden;
                // _vm is replaced before DataContext is assigned at the end of the constructor, so
                // the bindings attach to the reset view model's data.
                _vm = new ResetAccountPasswordViewModel();
                strSuccess = ViewHelper.GetResource("ComRg_Text_Password_resetted_successfully");
                btnText = ViewHelper.GetResource("ComRg_Text_Confirm");
                btnDisableText = ViewHelper.GetResource("ComRg_Text_Confirming");
                gaIndex = "2";
                gaHeader = "Find";
                gaCate = "FindPassword";

                // Reset followed by Start makes the reported reset time count from the opening of
                // this view.
                changePwSw.Reset();
                changePwSw.Start();
            }
            else
            {
                cp.Content = ResourceDictionaryHelper.SignupBanner;
                strSuccess = ViewHelper.GetResource("ComRg_Text_Registed_successfully");
                btnText = ViewHelper.GetResource("ComRg_Text_Logup");
                btnDisableText = ViewHelper.GetResource("ComRg_Text_Registering");
            }

            btnlogon.Content = btnText;
            btnlogon.ButtonImageVisibility = Visibility.Collapsed;
            imgLogo.Source = new BitmapImage(new Uri(ResourceDictionaryHelper.IconPath, UriKind.RelativeOrAbsolute));
            txtTitle.Foreground = ResourceDictionaryHelper.TextBrush;

            Brush tipBrush = ViewHelper.GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.3);
            txtEmail.BorderBrush = tipBrush;
            CommonAttachedHelper.SetForeDisableBrush(txtEmail, tipBrush);

            txtCode.BorderBrush = tipBrush;
            CommonAttachedHelper.SetForeDisableBrush(txtCode, tipBrush);

            cpd_psw.BorderBrush = tipBrush;
            CommonAttachedHelper.SetDisableBrush(cpd_psw, tipBrush);
            CommonAttachedHelper.SetForeDisableBrush(btnGetCode, tipBrush);

            txtpswTip.Text = ViewHelper.GetResource("ComRg_Text_The_password_must_be_8_20_characters_and_contains_");
            txtpswTip.Foreground = tipBrush;

            Brush linkBrush = ViewHelper.GetOpacityBrush(ResourceDictionaryHelper.TextBrush, 0.6);
            txtForgotPassword.Foreground = linkBrush;
            txtNotHaveAccount.Foreground = linkBrush;

            txtEmail.LostFocus += TxtEmail_LostFocus;
            cpd_psw.LostFocus += Txtpsw_LostFocus;

            txtEmail.GotFocus += TxtEmail_GotFocus;
            cpd_psw.GotFocus += Psw_GotFocus;
            txtCode.LostFocus += TxtCode_LostFocus;
            txtCode.GotFocus += TxtCode_GotFocus;

            txtEmail.Focus();

            // The button starts disabled because all inputs start empty; the focus and text
            // handlers enable it later.
            btnlogon.IsEnabled = false;

            this.DataContext = _vm.ViewData;
        }
        private void Psw_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // IsMatch is unanchored, so input is accepted when it contains at least one word
            // character or listed punctuation and is marked Handled (rejected) otherwise, for
            // example a lone space.
            var isText = System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"[\w!""#$%&'()*+,-./:;<=>?@[\]^_`{|}~]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            e.Handled = !isText;
        }

        private void TxtCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text passes only if it contains a digit, which keeps single keystrokes in the
            // code box numeric.
            var isNumber = System.Text.RegularExpressions.Regex.IsMatch(e.Text, @"[0-9]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            e.Handled = !isNumber; 
        }

        private void TxtCode_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewHelper.ReSetErrorState(txtCode, txtCodeError, txtServerError);
            SetBtnRegisterState();
        }

        private void TxtEmail_GotFocus(object sender, RoutedEventArgs e)
        {
            ViewHelper.ReSetErrorState(txtEmail, txtEmailError, txtServerError);
            SetBtnRegisterState();
        }
        /// <summary>
        /// The password rule tip is shown only while the box has focus; Txtpsw_LostFocus hides it
        /// again.
        /// </summary>
        private void Psw_GotFocus(object sender, RoutedEventArgs e)
        {
            txtpswTip.Visibility = Visibility.Visible;
            ViewHelper.ReSetErrorState(cpd_psw, txtpswError, txtServerError);
            SetBtnRegisterState();
        }

        private void Txtpsw_LostFocus(object sender, RoutedEventArgs e)
        {
            txtpswTip.Visibility = Visibility.Hidden;

            // The trimmed email is passed along with the password, and the listed result kinds
            // include ones that compare the password with the email.
            var errortype = ViewHelper.CheckPassword(cpd_psw.Password.Trim(), txtEmail.Text.Trim());
            ViewHelper.SetErrorState(cpd_psw, txtpswError, (EnumResultType)errortype, true,
                EnumResultType.PasswordEmpty,
                EnumResultType.PasswordInputError,
                EnumResultType.PasswordEqualsEmail,
                EnumResultType.PasswordInverseEmail);
            SetBtnRegisterState();
        }

        /// <summary>
        /// Enabled only when all four error texts are empty and password, code and email are all
        /// non-empty; a single shown error or a single empty input disables it.
        /// </summary>
        private void SetBtnRegisterState()
        {
            if (txtpswError.Text == "" && txtServerError.Text == "" && txtCodeError.Text == "" && txtEmailError.Text == "")
            {
                if (cpd_psw.Password != "" && txtCode.Text != "" && txtEmail.Text != "")
                {
                    btnlogon.IsEnabled = true;
                }
                else
                {
                    btnlogon.IsEnabled = false;                    
                }                
            }else
            {
                btnlogon.IsEnabled = false;
            }
        }

        private void TxtCode_LostFocus(object sender, RoutedEventArgs e)
        {
            var res = ViewHelper.CheckCode(txtCode.Text.Trim());
            ViewHelper.SetErrorState(txtCode, txtCodeError, (EnumResultType)res, true,
            EnumResultType.CodeEmpty,
            EnumResultType.CodeInputError);

            SetBtnRegisterState();
        }

        private void TxtEmail_LostFocus(object sender, RoutedEventArgs e)
        {
            var res = ViewHelper.CheckEmail(txtEmail.Text.Trim());
            ViewHelper.SetErrorState(txtEmail, txtEmailError, (EnumResultType)res, true,
            EnumResultType.EmailEmpty,
            EnumResultType.EmailInputError);

            SetBtnRegisterState();
        }

        /// <summary>
        /// Works like SetBtnRegisterState but does not look at txtServerError, so a server error
        /// text alone does not disable the button here.
        /// </summary>
        private void Text_Changed(object sender, RoutedEventArgs e)
        {
            if (txtCodeError.Text != "" || txtEmailError.Text != "" || txtpswError.Text != "")
            {
                btnlogon.IsEnabled = false;
            }
            else
            {
                btnlogon.IsEnabled = !string.IsNullOrEmpty(txtEmail.Text) && !string.IsNullOrEmpty(cpd_psw.Password) && !string.IsNullOrEmpty(txtCode.Text);
            }
        }
        /// <summary>
        /// sw times a signup from the submit click to success; Start has no effect while it is
        /// already running, so repeated clicks keep the first start time until Stop.
        /// </summary>
        Stopwatch sw = new System.Diagnostics.Stopwatch();
        Stopwatch changePwSw = new System.Diagnostics.Stopwatch();
        private void SignupResetPassword_Click(object sender, RoutedEventArgs e)
        {
            // The validators do not use their sender or event arguments, so null is passed to show
            // every field's errors before submitting.
            TxtEmail_LostFocus(null, null);
            Txtpsw_LostFocus(null, null);
            TxtCode_LostFocus(null, null);

            // The busy caption and image stay until OnViewProcessEnded restores btnText.
            btnlogon.Content = btnDisableText;
            btnlogon.ButtonImageVisibility = Visibility.Visible;
            // No second request while this one is pending; the end of a request enables it again.
            btnlogon.IsEnabled = false;
            _vm.DoAction(txtEmail.Text.Trim(), txtCode.Text.Trim(), cpd_psw.Password);

            sw.Start();
        }

        private void BackToLogon_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RegisterWithoutWrapperHelper.ShowLogonView("");
            CommonUrlAction.OnGACollect(gaCate, "GoLogin", "");
        }  

        private void Service_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CommonUrlAction.OnJumpLink(EnumLinkType.TermsService);
            CommonUrlAction.OnGACollect(gaCate, "ServerTerms", "");
        }

        private void Policy_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CommonUrlAction.OnJumpLink(EnumLinkType.PrivacyPolicy);
            CommonUrlAction.OnGACollect(gaCate, "PrivacyPolicy", "");
        }
        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Getcode_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves to the code box and its errors are cleared; btnGetCode stays disabled
            // until OnViewProcessEnded handles the result.
            txtCode.Focus();
            ViewHelper.ReSetErrorState(txtCode, txtCodeError);

            btnGetCode.IsEnabled = false;
            _vm.GetVertifyCode(txtEmail.Text.Trim());
            CommonUrlAction.OnGACollect(gaCate, "GetCode" + gaIndex, "");
        }

        protected override void OnViewLoad()
        {
            base.OnViewLoad();

            CommonUrlAction.OnGACollect(gaCate, "Start" + gaHeader, "");
        }

        /// <summary>
        /// Receives the finished operation and its ViewData. The caption and enabled state are
        /// restored first, then analytics are reported, then the per-operation UI is updated.
        /// </summary>
        internal override void OnViewProcessEnded(EnumCommonRegisterOperateType operatetype, ViewDataBase viewData)
        {
            btnlogon.Content = btnText;
            btnlogon.ButtonImageVisibility = Visibility.Collapsed;
            // Text_Changed gives an interim enabled state; SetBtnRegisterState at the end decides
            // the final state, including any server error text set below.
            Text_Changed(null, null);

            var resulttype = viewData.ResultType;
            // Code requests are reported separately below with gaIndex, so only the other
            // operations log Success or Fail here.
            if (operatetype != EnumCommonRegisterOperateType.GetVertifyCode)
            {
                if (resulttype == EnumResultType.Success)
                {
                    if (operatetype == EnumCommonRegisterOperateType.Signup)
                    {
                        sw.Stop();
                        // Elapsed milliseconds become seconds with two decimals; for example,
                        // 12340 ms is reported as 12.34.
                        double gatime = sw.ElapsedMilliseconds / 1000.0;
                        CommonUrlAction.OnGACollect(gaCate, gaHeader + "Success", gatime.ToString("f2"));
                    }  
                }
                else
                {
                    // Maps failure kinds to short analytics labels; both code errors share
                    // CodeError, and unlisted kinds log an empty label.
                    string gatype = "";
                    switch (resulttype)
                    {
                        case EnumResultType.TokenExpired:
                            gatype = "TimeOut";
                            break;
                        case EnumResultType.CodeInputError:
                        case EnumResultType.VertifyCodeError:
                            gatype = "CodeError";
                            break;
                        case EnumResultType.AlreadyRegistered:
                            gatype = "Account";
                            break;
                        case EnumResultType.NetworkError:
                            gatype = "NetFail";
                            break;
                        case EnumResultType.PasswordEqualsOld:
                            gatype = "SamePWD";
                            break;
                        case EnumResultType.EmailNotExist:
                            gatype = "NoAccount";
                            break;
                        default:
                            gatype = "";
                            break;
                    }
                    CommonUrlAction.OnGACollect(gaCate, gaHeader + "Fail", gatype);
                }
            }

            // A network error shows one pop-up for any operation and re-enables code requests,
            // then returns before the per-operation handling and the final button recompute.
            if (resulttype == EnumResultType.NetworkError)
            {
                pop.Show(IconType.Failed, ViewHelper.GetResource("ComRg_Text_Network_error_please_try_again_later"));
                btnGetCode.IsEnabled = true;
                return;
            }
            switch (operatetype)
            {
                case EnumCommonRegisterOperateType.GetVertifyCode:
                    btnGetCode.IsEnabled = true;
                    if (resulttype == EnumResultType.Success)
                    {
                        pop.Show(IconType.Success, ViewHelper.GetResource("ComRg_Text_Verification_code_has_been_sent_to_your_email"));
                        // After a code is sent, the button is given a wait of 60 before it can
                        // request again.
                        btnGetCode.SetWaitTime(60);
                        CommonUrlAction.OnGACollect(gaCate, "GetCodeSuccess" + gaIndex, "");
                    }
                    else if (resulttype == EnumResultType.EmailError)
                    {
                        // An EmailError from the server is shown on the email field as
                        // EmailInputError.
                        ViewHelper.SetErrorState(txtEmail, txtEmailError, EnumResultType.EmailInputError, true);
                    }
                    else if (resulttype == EnumResultType.TooRecent)
                    {
                        pop.Show(IconType.Failed, ViewHelper.GetErrorString(EnumResultType.TooRecent));
                    }
                    else
                    {
                        ViewHelper.SetErrorState(txtEmail, txtEmailError, resulttype, true,                            
                                                EnumResultType.EmailEmpty,
                                                EnumResultType.EmailInputError,
                                                EnumResultType.EmailNotExist,
                                                EnumResultType.AlreadyRegistered);
                    }
                    break;
                case EnumCommonRegisterOperateType.CheckVertifyCode:
                    ViewHelper.SetErrorState(txtCode, txtCodeError, resulttype, true);
                    break;
                case EnumCommonRegisterOperateType.Signup:
                    if (resulttype == EnumResultType.Success)
                    {                        
                        RegisterWithoutWrapperHelper.ShowLogonView(strSuccess);                        
                    }
                    else
                    {
                        // Signup failures are written to the shared server error text rather than
                        // to a single field.
                        txtServerError.Text = ViewHelper.GetErrorString(resulttype, false, EnumResultType.PasswordEmpty,
                                                EnumResultType.PasswordInputError,
                                                EnumResultType.EmailEmpty,
                                                EnumResultType.EmailInputError,
                                                EnumResultType.CodeEmpty,
                                                EnumResultType.CodeInputError); 
                    }
                    break;
                case EnumCommonRegisterOperateType.ChangePassword:
                    if (resulttype == EnumResultType.Success)
                    {
                        // changePwSw has been running since the constructor, so this reports the
                        // time from opening the view to a successful reset.
                        changePwSw.Stop();
                        double cptime = changePwSw.ElapsedMilliseconds / 1000.0;
                        CommonUrlAction.OnGACollect("FindPassword", "FindSuccess", cptime.ToString("f2"));

                        RegisterWithoutWrapperHelper.ShowLogonView(strSuccess);
                    }
                    else
                    {
                        // Reset failures are shown both on the code field and in the server error
                        // text, and each call is given its own list of result kinds.
                        ViewHelper.SetErrorState(txtCode, txtCodeError, resulttype, true,
                            EnumResultType.CodeEmpty,
                            EnumResultType.CodeInputError,
                            EnumResultType.VertifyCodeError,
                            EnumResultType.TokenExpired);

                        txtServerError.Text = ViewHelper.GetErrorString(resulttype, false, 
                            EnumResultType.PasswordEmpty,
                            EnumResultType.PasswordInputError, 
                            EnumResultType.EmailEmpty, 
                            EnumResultType.EmailInputError, 
                            EnumResultType.CodeEmpty, 
                            EnumResultType.CodeInputError,
                            EnumResultType.VertifyCodeError,
                            EnumResultType.TokenExpired); 
                    }
                    break;
                default:
                    break;
            }

            SetBtnRegisterState();
        }
    }
}
