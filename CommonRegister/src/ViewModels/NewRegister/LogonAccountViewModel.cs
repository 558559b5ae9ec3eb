/*
 * Signs a user into an account service and keeps the session in one shared instance.
 * LogonByPassword validates the input and requests an OAuth token with the machine UUID. It then
 * checks permission for this product with the returned bearer token and, on success, stores the
 * response and the credentials. Logon wraps it as a single-step operation, AutoLogon replays
 * stored credentials through Logon, and LogOut clears the session and the stored entries. Shared
 * state lives in ViewData, where a non-null UserInfo is what IsRegisted reports and what the
 * token-using methods require.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.HelpersInternal;
using CommonRegister.Models;
using CommonRegister.Models.HttpJsons.AccountSystem;
using System;
using System.Collections.Generic;

namespace CommonRegister.ViewModels.NewRegister
{
    internal class LogonAccountViewModel : RegisterViewModelBase<AccoutSysLogonViewData>, ILogonViewModel
    {
        /// <summary>
        /// Single shared instance; the private constructor keeps every caller on this object and
        /// its ViewData.
        /// </summary>
        public static LogonAccountViewModel Instance = new LogonAccountViewModel();

        private LogonAccountViewModel()
        {
        }

        /// <summary>
        /// Key under which the last successful email and password are stored for AutoLogon and
        /// removed by LogOut.
        /// </summary>
        const string REGISTERINFO = "NewRegInfo";
        public bool IsRegisted
        {
            get
            {
                var res = ViewData.UserInfo;
                if (res == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public void AutoLogon()
        {
            try
            {
                // Returns quietly when nothing was stored; any exception here or in Logon's setup
                // leaves UserInfo cleared.
                AccountRegeditViewData bd = ConvertHelper.GetRegisterInfo<AccountRegeditViewData>(REGISTERINFO);
                if (bd == null)
                {
                    return;
                }
                string email = bd.Email;
                string pwsd = bd.Passcode;
                Logon(email, pwsd);
            }catch(Exception)
            {
                ViewData.UserInfo = null;
            }
        }

        /// <summary>
        /// Returns an EnumResultType value as an int. The email and then the password are checked
        /// first, and the first failure is returned before any request is sent.
        /// </summary>
        internal int LogonByPassword(string email, string password)
        {
            int result = 0;
            try
            {
                result = ViewHelper.CheckEmail(email);
                if (result != (int)EnumResultType.Success)
                {
                    return result;
                }
                result = ViewHelper.CheckPassword(password, "");
                if (result != (int)EnumResultType.Success)
                {
                    return result;
                }

                var requestbd = new LogonAccountRequestJson();
                var requestbd2 = new CheckPermissionJson();
                requestbd.grant_type = GrantType.password.ToString();
                requestbd.username = email;
                requestbd.password = password;
                var uuid = ConvertHelper.GetComputerUUID();
                requestbd.equipment = uuid;
                requestbd.client_id = ResourceDictionaryHelper.ClientID;
                requestbd.client_secret = ResourceDictionaryHelper.ClientSercret;
                requestbd.pid = ResourceDictionaryHelper.ProductInfo.ProductID.ToString();
                // The callback fills ViewData only when the token request succeeds, so UserInfo is
                // set before the permission check below reads its access_token.
                result = HttpClientHelper.Post<LogonAccountResponseData>("/api/v1/oauth/token", requestbd, (responseData) =>
                {
                    ViewData.UserName = email;
                    ViewData.Password = password;
                    ViewData.UserInfo = responseData;
                });
                // When the server reports the account as expired or not registered, a previously
                // cached token response is reused and counted as a successful logon; with no
                // cache, the same code is returned.
                if ((int)EnumResultType.ExpireOrNotRegister == result)
                {

                    var responseData = ConvertHelper.GetRegisterInfo<LogonAccountResponseData>("PDNobsLogonInfo");
                    if (responseData == null)
                    {
                        return (int)EnumResultType.ExpireOrNotRegister;
                    }

                    ViewData.UserName = email;
                    ViewData.UserInfo = responseData;
                    CommonUrlAction.OnLogonSucess();
                    return (int)EnumResultType.Success;
                }
                else if (result == (int)EnumResultType.Success)
                {
                    requestbd2.equipment = uuid;
                    requestbd2.uuid = uuid;
                    requestbd2.pid = ResourceDictionaryHelper.ProductInfo.ProductID;

                    string token = ViewData.UserInfo.access_token;
                    var header = new Dictionary<string, string>();
                    header.Add("Authorization", "Bearer " + token);
                    // result is overwritten here, so the caller sees the permission check's
                    // outcome, such as PcOverLimit, not the token request's.
                    result = HttpClientHelper.Post<object>("/api/v1/check/permission", requestbd2, (data) =>
                    {

                    }, header);

                    if (result == (int)EnumResultType.Success)
                    {
                        CommonUrlAction.OnLogonSucess();
                        AccountRegeditViewData acc = new AccountRegeditViewData();
                        acc.Email = email;
                        acc.Passcode = password;

                        // The token response and credentials are saved only after both requests
                        // succeed; the expired-account branch above and AutoLogon read them back
                        // later.
                        ConvertHelper.UpdateRegisterInfo(ViewData.UserInfo, "PDNobsLogonInfo");
                        ConvertHelper.UpdateRegisterInfo(acc, REGISTERINFO);
                    }
                }
            }
            catch (Exception ex)
            {
                // After an exception the last assigned result is returned, or 0 if none was
                // assigned yet.
                LogHelper.WriteErrorLog("LogonAccountViewModel - LogonByPassword Error, Error Info: " + ex);
            }
            return result;
        }

        /// <summary>
        /// Reports the permission check through OnCheckPCNumbers: 1 when over the PC limit, 0 for
        /// success or an expired or unregistered account, 2 for any other result. Nothing is
        /// reported when UserInfo is null or an exception is thrown.
        /// </summary>
        internal void CheckPCNumbs()
        {
            int result = 0;
            try
            {
                var requestbd2 = new CheckPermissionJson();
                var uuid = ConvertHelper.GetComputerUUID();
                requestbd2.equipment = uuid;
                requestbd2.uuid = uuid;
                requestbd2.pid = ResourceDictionaryHelper.ProductInfo.ProductID;

                if (ViewData.UserInfo == null)
                {
                    return;
                }
                string token = ViewData.UserInfo.access_token;
                var header = new Dictionary<string, string>();
                header.Add("Authorization", "Bearer " + token);
                result = HttpClientHelper.Post<object>("/api/v1/check/permission", requestbd2, (data) =>
                {

                }, header);

                if (result == (int)EnumResultType.PcOverLimit)
                {
                    CommonUrlAction.OnCheckPCNumbers(1);
                }
                else if (result == (int)EnumResultType.Success || result == (int)EnumResultType.ExpireOrNotRegister)
                {
                    CommonUrlAction.OnCheckPCNumbers(0);
                }
                else
                {
                    CommonUrlAction.OnCheckPCNumbers(2);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("LogonAccountViewModel - CheckPCNumbs Error, Error Info: " + ex);
            }
            
        }
        internal void Logon(string email, string password)
        {
            RunSingleStepMethod(EnumCommonRegisterOperateType.LogOn, () =>
            {
                var r = LogonByPassword(email, password);
                // On PcOverLimit, UserInfo stays set from the token callback while the result view
                // is shown on the UI thread; other failures clear UserInfo and Password, so
                // IsRegisted reads false.
                if ((int)EnumResultType.PcOverLimit == r)
                {
                    ViewHelper.UIThreadBeginInvoke(() =>
                    {
                        RegisterWithoutWrapperHelper.ShowLogonResultView(false);
                    }, System.Windows.Threading.DispatcherPriority.Normal);
                }
                else if (r != (int)EnumResultType.Success)
                {
                    ViewData.UserInfo = null;
                    ViewData.Password = null;
                }

                return r;
            });
        }

        internal bool LogOut()
        {
            // The token is read before UserInfo is cleared below and is used for the server
            // logout; UserInfo must be non-null at this point.
            string accesstoken = ViewData.UserInfo.access_token;
            try
            {
                // A false reply cancels the logout with nothing cleared; an exception from the
                // handler is ignored and the logout continues.
                if (!CommonUrlAction.OnLogonOutFunc())
                {
                    return false;
                }
            }
            catch
            {
               
            }
            //设置密码为空
            ViewData.Password = null;
            ViewData.UserInfo = null;
            CommonUrlAction.OnLogonOutDoneAction();
            RunSingleStepMethod(EnumCommonRegisterOperateType.LogOut, () =>
            {
                // The stored credentials, the cached token response and the permission entry are
                // deleted before the logout request, inside the single-step runner.
                ConvertHelper.DeleteRegistryData(new List<string>() { REGISTERINFO, "PDNobsLogonInfo", "pdnobsPermissionKey" });
                return GetInfo<string>(accesstoken, "/api/v1/account/logout");
            });
            return true;
        }
        /// <summary>
        /// Posts the number of days to add for this product, using the current access token; the
        /// result is not examined, and UserInfo must be set.
        /// </summary>
        internal void AddTime(int days)
        {
            
            var addtimejson = new AddTimeJson();
            addtimejson.pid = CommonRegister.Helpers.ResourceDictionaryHelper.ProductInfo.ProductID;
            addtimejson.days = days;
            string token = ViewData.UserInfo.access_token;
            var header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + token);
            HttpClientHelper.Post<object>("/api/v1/permissions/gift-expire-time", addtimejson, (data) =>
            {

            }, header);
        }
    }
}
