/*
 * Shows the signed-in account: the user name from LogonAccountViewModel, a device serial line, and
 * the first ZendeLio permission entry fetched with the user's access token. OnViewLoad shows the
 * loading grid and starts the request through ReTry. The result comes back through
 * OnViewProcessEnded, which acts only on this view's own view data and shows the change-password,
 * error or info grid. That method also sets gaCate and gaIndex, which the buttons then pass to
 * OnGACollect, so clicks made before a result carry the starting values. Both logout paths close
 * the parent window and open the logon view only when LogOut returns true.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.Models.HttpJsons;
using CommonRegister.ViewModels.NewRegister;
using System;
using System.Windows;
using System.Windows.Input;
using CommonRegister.Models;

namespace CommonRegister.Views.ViewControls.AccountSystem
{
    /// <summary>
    /// AccountInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class AccountInfoView : ViewControlBase
    {
        /// <summary>
        /// Its ViewData is the object that OnViewProcessEnded compares by reference to pick out
        /// this view's own result.
        /// </summary>
        AccountInfoViewModel _vm = new AccountInfoViewModel();

        /// <summary>
        /// Empty until a result arrives. It then becomes "1" when a valid permission is shown and
        /// "2" otherwise, and it is appended to event names such as "AccountWEB" and
        /// "StartAccount".
        /// </summary>
        private string gaIndex = "";
        /// <summary>
        /// Switches to "VIPAccountCenter" once a valid permission is shown, and nothing in this
        /// view sets it back.
        /// </summary>
        private string gaCate = "AccountCenter";

        public AccountInfoView()
        {
            InitializeComponent();
            // Read once at construction, so the name shown is the one current when the view is
            // built.
            txtUser.Text = LogonAccountViewModel.Instance.ViewData.UserName;
        }

        protected override void OnViewLoad()
        {
            txtNum.Text = CommonRegister.HelpersInternal.ViewHelper.GetResource("ComRg_Text_Device_serial_number_") + " " + CommonRegister.HelpersInternal.ConvertHelper.GetComputerUUID();
            ReTry();
        }

        private void ReTry()
        {
            // The loading grid stays up until OnViewProcessEnded hides it. If the call throws, the
            // exception is only logged and the grid is left as it is.
            gridLoading.Visibility = Visibility.Visible;
            try
            {
                _vm.GetZendeLioPermissions(LogonAccountViewModel.Instance.ViewData.UserInfo.access_token);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog($"GetZendeLioPermissions Error, Error info: {e}");
            }
        }

        private void Click_AccountCenter(object sender, RoutedEventArgs e)
        {
            CommonRegister.Helpers.CommonUrlAction.OnJumpLink(CommonRegister.Helpers.EnumLinkType.AccountCenter);
            CommonUrlAction.OnGACollect(gaCate, "AccountWEB" + gaIndex, "");
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseParentWindow();
        }

        private void BtnRetry_Click(object sender, RoutedEventArgs e)
        {
            ReTry();
        }

        private void BtnUpgrate_Click(object sender, RoutedEventArgs e)
        {
            CommonRegister.Helpers.CommonUrlAction.OnJumpLink(CommonRegister.Helpers.EnumLinkType.buy);
            CommonUrlAction.OnGACollect(gaCate, "Upgrade", "");
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            // The exit event name depends on whether a valid permission was shown earlier.
            if (gaCate == "AccountCenter")
            {
                CommonUrlAction.OnGACollect(gaCate, "QuitAccount", "");
            }
            else
            {
                CommonUrlAction.OnGACollect(gaCate, "QuitAccount-VIP", "");
            }
            // When LogOut returns false, the window stays open and no logon view is shown.
            if (!LogonAccountViewModel.Instance.LogOut())
            {
                return;
            }
            CloseParentWindow();
            RegisterWithoutWrapperHelper.ShowLogonView("");
        }

        private void AccountCenter_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CommonRegister.Helpers.CommonUrlAction.OnJumpLink(CommonRegister.Helpers.EnumLinkType.AccountCenter);
            CommonUrlAction.OnGACollect(gaCate, "AccountWEB" + gaIndex, "");
        }

        internal override void OnViewProcessEnded(EnumCommonRegisterOperateType operatetype, ViewDataBase viewData)
        {
            // Results for any other view data are ignored, so only the request started through _vm
            // changes this view.
            if (!object.ReferenceEquals(viewData, _vm.ViewData))
            {
                return;
            }
            if (ResourceDictionaryHelper.RegisterType == EnumRegisterType.tool)
            {
                tb_noPermissionTips.Text = CommonRegister.HelpersInternal.ViewHelper.GetResource("ComRg_Text_NoPermission_Tools");
            }

            // Every grid is hidden first, so at most one of change-password, error or info ends up
            // visible.
            gridLoading.Visibility = Visibility.Hidden;
            gridError.Visibility = Visibility.Hidden;
            gridChangePwd.Visibility = Visibility.Hidden;

            this.gridInfo.Visibility = Visibility.Hidden;

            if (viewData.ResultType == EnumResultType.EmailPwdInputError)
            {
                gridChangePwd.Visibility = Visibility.Visible;
                return;
            }
            // None, UnkownException and NetworkError all fall through to the info grid. Any other
            // result type shows the error grid.
            if (viewData.ResultType != EnumResultType.None
                        && viewData.ResultType != EnumResultType.UnkownException
                        && viewData.ResultType != EnumResultType.NetworkError)
            {
                gridError.Visibility = Visibility.Visible;
                return;
            }

            this.gridInfo.Visibility = Visibility.Visible;
            var pdPermissionList = _vm.ViewData.ZendeLioPermissions;
            if (pdPermissionList == null || pdPermissionList.Count == 0)
            {
                gridPermission.Visibility = Visibility.Hidden;
                gaIndex = "2";
            }
            else
            {
                // Only the first entry in the list is used.
                ZendeLioPermissionsDataJson pdPermission = pdPermissionList[0];
                if (pdPermission.IsExpired)
                {
                    gridPermission.Visibility = Visibility.Hidden;
                    gaIndex = "2";
                }
                else
                {
                    gridPermission.Visibility = Visibility.Visible;
                    // Worked example: total_pcs 5 and pcs 3 give used_pcs 2.
                    pdPermission.used_pcs = pdPermission.total_pcs - pdPermission.pcs;
                    gridPermission.DataContext = pdPermission;
                    gaIndex = "1";
                    gaCate = "VIPAccountCenter";
                }
            }
            // With a valid permission this sends "StartAccount1" under "VIPAccountCenter".
            // Otherwise it sends "StartAccount2" under the current gaCate.
            CommonUrlAction.OnGACollect(gaCate, "StartAccount" + gaIndex, "");
        }

        /// <summary>
        /// Follows the same logout path as BtnExit_Click, but makes no OnGACollect call.
        /// </summary>
        private void ClickToLogon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!LogonAccountViewModel.Instance.LogOut())
            {
                return;
            }
            CloseParentWindow();
            RegisterWithoutWrapperHelper.ShowLogonView("");
        }
    }
}
