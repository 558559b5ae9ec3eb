/*
 * Hosts assign the public static hooks, and the internal On* methods raise them from inside the
 * library. Each On* method does nothing when its hook is unassigned, except the log-out query,
 * which then allows the log-out. The hooks are plain fields, so assigning one replaces the
 * previous one. OnJumpLink maps a link kind either to a ProductInfo URL passed to the browser hook
 * or to a dedicated hook.
 */
using CommonRegister.ViewModels;
using DllWrapper.Register;
using System;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// The hooks the host attaches (browser, buy, support, analytics, registration state) and the
    /// calls through which the library raises them.
    /// </summary>
    public static class CommonUrlAction
    {
        public static Action<string> OpenBrowserAction;
        public static Action OrderFAQAction;
        public static Action<EnumBuyType> BuyProductAction;
        public static Action CustomerCenterAction;
        public static Action SupportAction;
        public static Action RegisterQueryAction;
        public static Action ThanksRegisterAction;
        public static Action<RegisterResult, RegisterInfoModel> RegisterStateChangedAction;
        public static Action<string, string, string> GACollectAction;

        /// <summary>
        /// Told the PC count of the account: 0 within the limit, 1 over it, 2 not known.
        /// </summary>
        public static Action<int> CheckPCNumbersAction;

        /// <summary>
        /// Asked before logging out; false keeps the account logged on.
        /// </summary>
        public static Func<bool> LogonOutFunc;

        /// <summary>
        /// Reports OK to the state hook before raising the thanks hook; the info model passed is a
        /// new default instance.
        /// </summary>
        internal static void OnLogonSucess()
        {
            RegisterStateChangedAction?.Invoke(RegisterResult.OK, new RegisterInfoModel());
            ThanksRegisterAction?.Invoke();
        }

        internal static void OnCheckPCNumbers(int state)
        {
            CheckPCNumbersAction?.Invoke(state);
        }

        /// <summary>
        /// Short-circuits: with no hook the answer is true, so logging out goes ahead; with a hook,
        /// its answer decides.
        /// </summary>
        internal static bool OnLogonOutFunc()
        {
            return LogonOutFunc == null || LogonOutFunc();
        }

        internal static void OnLogonOutDoneAction()
        {
            RegisterStateChangedAction?.Invoke(RegisterResult.NotRegistered, new RegisterInfoModel());
        }

        internal static void OnGACollect(string category, string action, string label)
        {
            GACollectAction?.Invoke(category, action, label);
        }

        internal static void OnJumpLink(EnumLinkType type)
        {
            // A null ProductInfo yields a null URL for the three page links rather than skipping
            // the call.
            var product = ResourceDictionaryHelper.ProductInfo;
            switch (type)
            {
                case EnumLinkType.AccountCenter:
                    OpenBrowserAction?.Invoke(product?.AccountCenterUrl);
                    break;
                case EnumLinkType.TermsService:
                    OpenBrowserAction?.Invoke(product?.TermsUrl);
                    break;
                case EnumLinkType.PrivacyPolicy:
                    OpenBrowserAction?.Invoke(product?.PrivacyUrl);
                    break;
                // The buy link always asks for the Standard edition.
                case EnumLinkType.buy:
                    BuyProductAction?.Invoke(EnumBuyType.Standard);
                    break;
                case EnumLinkType.CustomerCenter:
                    CustomerCenterAction?.Invoke();
                    break;
                case EnumLinkType.Support:
                    SupportAction?.Invoke();
                    break;
            }
        }
    }
}
