using CommonRegister.HelpersInternal;
using CommonRegister.Models.HttpJsons.AccountSystem;
using CommonRegister.ViewModels.NewRegister;
using System.Windows;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// What the host asks of the account: whether it is registered, its device allowance, and the
    /// account window.
    /// </summary>
    public static class NewRegisterBuyHelper
    {
        /// <summary>
        /// True while an account is logged on whose licence the account API permitted.
        /// </summary>
        public static bool IsRegisted
        {
            get { return LogonAccountViewModel.Instance.IsRegisted; }
        }

        public static LogonAccountResponseData UserInfo
        {
            get { return LogonAccountViewModel.Instance.ViewData.UserInfo; }
        }

        /// <summary>
        /// Whether the device is one of those already counted on the account.
        /// </summary>
        public static bool ExistDeviceID(string ecid)
        {
            var devices = UserInfo?.auth?.devices;
            return devices != null && devices.Contains(ecid);
        }

        public static void ShowDeviceLimitDialog()
        {
            MessageBox.Show(ViewHelper.GetResource("ComRg_Text_Device_limit_reached"), ResourceDictionaryHelper.ProductInfo?.ProductName);
        }

        /// <summary>
        /// Opens the account window: the account and its licence when logged on, else the log-on.
        /// </summary>
        public static void ShowRegister()
        {
            if (IsRegisted)
            {
                RegisterWithoutWrapperHelper.ShowAccountInfoView();
            }
            else
            {
                RegisterWithoutWrapperHelper.ShowLogonView("");
            }
        }

        public static void CloseRegisterWin()
        {
            RegisterWithoutWrapperHelper.CloseRegisterWin();
        }
    }
}
