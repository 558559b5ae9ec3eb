/*
 * Sets up the shared registration UI on startup, then answers its link and purchase callbacks.
 * Init loads product data from register.json, fills in a name when none is set, and passes the
 * product info, language, banner and two brushes to ResourceDictionaryHelper. It also attaches
 * handlers to the CommonUrlAction hooks, and most of them open links through JumpLink. The buy
 * handler picks between an embedded purchase dialog and a web link based on the site code.
 * AccountCenter records the current registration state before it shows the register window, so
 * that later state changes can be compared against it.
 */
using CommonRegister.Helpers;
using CommonRegister.Models;
using ReibootForAndroid.Manager;
using System;
using System.Timers;
using System.Windows;
using TS.Base;
using TSCommon;

namespace ReibootForAndroid.Helper
{
    public class ComRegisterHelper
    {
        /// <summary>
        /// Loaded from register.json in Init and passed to ResourceDictionaryHelper, so it must be
        /// read only after Init has run.
        /// </summary>
        public static ProductInfo ProductInfo { get; private set; }
        /// <summary>
        /// One-shot timer of 1000 ms that stops repeated ThanksHome jumps, and the lock object for
        /// that check.
        /// </summary>
        private static Timer _jumpTimer = new Timer(1000);
        /// <summary>
        /// Last known registration state, refreshed by AccountCenter and by register result
        /// callbacks.
        /// </summary>
        protected static bool _isRegister = false;

        public static void Init()
        {
            ResourceDictionaryHelper.InitLogger(new CommonLogerImpl(), false);
            // ProductInfo has to be loaded before InitProductInfo is called below.
            ProductInfo = ObjSerializer.JsonFileToObject<ProductInfo>("register.json");
            // An empty name from the JSON falls back to the startup parameter, and to a fixed
            // default if that is empty too.
            if (string.IsNullOrEmpty(ProductInfo.ProductName))
            {
                ProductInfo.ProductName = string.IsNullOrEmpty(StartupParameterHelper.Instance.ProductName) ? "Reiboot for Android" : StartupParameterHelper.Instance.ProductName;
            }
            ResourceDictionaryHelper.InitProductInfo(ProductInfo);
            ResourceDictionaryHelper.InitLanguageResource(AppService.Component.Components.LanSer.CurrentInfo.Culture);
            // When running as a toolkit sub-program, later language switches do not reload the
            // registration language resources here.
            AppService.Component.Components.LanSer.LanguageChangedEvent += (sender, args) =>
            {
                if (!StartupParameterHelper.Instance.IsToolkit)
                    ResourceDictionaryHelper.InitLanguageResource(args.NewValue.Culture);
            };
            InitReigsterEvent();
            InitBanner();

            // Buy button and link brushes are parsed from fixed hex color strings.
            ResourceDictionaryHelper.SetBuyButtonBrush(new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF612E")));
            ResourceDictionaryHelper.SetLinkBrush(new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#0057FF")));

            if (StartupParameterHelper.Instance.IsToolkit)
                ToolKitSupport.IsToolkitSubProgram = true;

        }

        /// <summary>
        /// Attaches a handler to each CommonUrlAction hook. It uses += and has no guard, so calling
        /// it twice would add every handler a second time.
        /// </summary>
        protected static void InitReigsterEvent()
        {
            CommonUrlAction.OpenBrowserAction += (url) =>
            {
                TS.Common.Helper.WebSiteHelper.OpenWebSite(url);
            };
            CommonUrlAction.OrderFAQAction += () => __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.RegisterFAQ, string.Empty);
            CommonUrlAction.BuyProductAction += CommonUrlAction_BuyProductAction;
            CommonUrlAction.CustomerCenterAction += () => __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.CustomerCenter, string.Empty);
            CommonUrlAction.SupportAction += () => __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.Support, string.Empty);
            CommonUrlAction.RegisterQueryAction += () => __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.RegisterOrderQuery, string.Empty);
            // Debounce: the first call opens ThanksHome and starts the one-shot timer. Further
            // calls are ignored until the timer elapses, because AutoReset is false and Enabled
            // then goes back to false.
            CommonUrlAction.ThanksRegisterAction += () =>
            {
                lock (_jumpTimer)
                {
                    if (!_jumpTimer.Enabled)
                    {
                        __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.ThanksHome, string.Empty);
                        _jumpTimer.AutoReset = false;
                        _jumpTimer.Start();
                    }
                }
            };

            // Assigned with = rather than +=, so it replaces any earlier collector.
            CommonUrlAction.GACollectAction = (category, action, label) =>
            {
                SendGAManager.GetInstance().SendGAReportAsyn(category, action, label);
            };
        }

        /// <summary>
        /// Handles a buy request of the given type by opening either the embedded purchase dialog
        /// or the BuyProduct link.
        /// </summary>
        private static void CommonUrlAction_BuyProductAction(EnumBuyType obj)
        {
            // Starts a discount fetch without waiting for it. IsHasOperation is one of the
            // conditions that IsDiplayDiscountCode checks.
            DiscountCodeHelper.Instance.RefreshDiscountCode();
            DiscountCodeHelper.Instance.IsHasOperation = true;
            // The site code is compared in upper case, so "tscn" also matches. Embedded purchase
            // is only offered for these three codes.
            if (AppService.TSApplication.appConfig.Site.ToUpper() == "TSCN"
                || AppService.TSApplication.appConfig.Site.ToUpper() == "NXZ"
                || AppService.TSApplication.appConfig.Site.ToUpper() == "TSCN TOOLKIT")
            {
                if (!TS.Common.Helper.EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                {
                    // For any type other than Plus, the register window is closed and the purchase
                    // dialog opens with the minimum product id taken from GetPID.
                    if (obj != EnumBuyType.Plus)
                    {
                        System.Diagnostics.Trace.WriteLine(__nca5b25da1ca0d18ff8ad9751.Instance().GetPID().ToString());
                        NewRegisterBuyHelper.CloseRegisterWin();
                        TSEmbeddedPurchase.Helpers.TSResourceResetHelper.SetProductMinPid(__nca5b25da1ca0d18ff8ad9751.Instance().GetPID());
                        TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                    }
                    else
                    {
                        // Exceptions from this Plus link jump are ignored. The other BuyProduct
                        // jumps below have no such guard.
                        try
                        {
                            __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.BuyProduct, string.Empty);
                        }
                        catch
                        {

                        }
                    }

                }
                else
                {
                    __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.BuyProduct, string.Empty);
                }
            }
            else
            {
                __nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.BuyProduct, string.Empty);
            }
        }

        /// <summary>
        /// Builds the login banner from an embedded image inside a border.
        /// </summary>
        protected static void InitBanner()
        {
            var img = new System.Windows.Controls.Image()
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/ReibootForAndroid;component/Themes/Image/banner.png", UriKind.Relative)),
                Stretch = System.Windows.Media.Stretch.UniformToFill,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // TryFindResource with "as" gives a null background when BrandColorBrush is missing or
            // is not a SolidColorBrush.
            ResourceDictionaryHelper.SetLogonBanner(new System.Windows.Controls.Border() { Background = Application.Current.TryFindResource("BrandColorBrush") as System.Windows.Media.SolidColorBrush, Child = img });
        }


        /// <summary>
        /// Saves the current registration state, then opens the register window.
        /// </summary>
        public static void AccountCenter()
        {
            _isRegister = NewRegisterBuyHelper.IsRegisted;
            // Removing the handler before adding it keeps a single subscription however often
            // AccountCenter is called.
            CommonUrlAction.RegisterStateChangedAction -= OnRegisterStateChangedForGA;
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChangedForGA;
            NewRegisterBuyHelper.ShowRegister();
        }

        /// <summary>
        /// An OK result turns discount display back on by clearing IsNeverDisplay and sets the
        /// stored state to registered. Any other result sets it to unregistered.
        /// </summary>
        private static void OnRegisterStateChangedForGA(DllWrapper.Register.RegisterResult result, CommonRegister.ViewModels.RegisterInfoModel info)
        {
            if (result == DllWrapper.Register.RegisterResult.OK)
            {
                DiscountCodeHelper.Instance.IsNeverDisplay = false;
                // When the state was already registered, the early return leaves _isRegister
                // unchanged.
                if (_isRegister)
                    return;
                _isRegister = true;
            }
            else
            {
                _isRegister = false;
            }
        }
    }
}
