using CommonRegister.Enums;
using CommonRegister.Interfaces;
using CommonRegister.Models;
using CommonRegister.ViewModels.NewRegister;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// The host's configuration of the library: logger, product, language, brushes and banner.
    /// The WPF members are reached only from the views, never at type initialisation.
    /// </summary>
    public static class ResourceDictionaryHelper
    {
        private const string LanguageUri = "/CommonRegister;component/src/Languages/{0}.xaml";

        private static ResourceDictionary _language;
        private static object _logonBanner;
        private static Brush _textBrush;

        public static ProductInfo ProductInfo { get; internal set; }

        public static string ClientID
        {
            get { return ProductInfo?.ClientID; }
        }

        public static string ClientSercret
        {
            get { return ProductInfo?.ClientSecret; }
        }

        public static EnumRegisterType RegisterType
        {
            get { return ProductInfo == null ? EnumRegisterType.normal : ProductInfo.RegisterType; }
        }

        public static string IconPath
        {
            get { return "pack://application:,,,/CommonRegister;component/Resources/Images/logo.png"; }
        }

        public static Brush TextBrush
        {
            get { return _textBrush ?? (_textBrush = new SolidColorBrush(Color.FromRgb(0x33, 0x33, 0x33))); }
        }

        /// <summary>
        /// One banner element serves every view. It is taken out of the view that showed it
        /// before, since an element can sit in one ContentPresenter only.
        /// </summary>
        public static object LogonBanner
        {
            get
            {
                if (_logonBanner is Visual visual && VisualTreeHelper.GetParent(visual) is ContentPresenter presenter)
                {
                    presenter.Content = null;
                }
                return _logonBanner;
            }
        }

        public static object LogonSuccessBanner
        {
            get { return LogonBanner; }
        }

        public static object LogonFailedBanner
        {
            get { return LogonBanner; }
        }

        public static object SignupBanner
        {
            get { return LogonBanner; }
        }

        public static object ChangePasswordBanner
        {
            get { return LogonBanner; }
        }

        /// <summary>
        /// With writeTrace set, the library's log lines also go to System.Diagnostics.Trace.
        /// </summary>
        public static void InitLogger(ICommonLoger logger, bool writeTrace)
        {
            LogHelper.Logger = logger;
            LogHelper.WriteTrace = writeTrace;
        }

        /// <summary>
        /// Sets the product and then tries the log-on stored on this PC.
        /// </summary>
        public static void InitProductInfo(ProductInfo info)
        {
            ProductInfo = info;
            LogonAccountViewModel.Instance.AutoLogon();
        }

        /// <summary>
        /// Loads the ComRg_* texts for a culture name ("en", "zh-CN" → Languages/zhcn.xaml) into
        /// the application's resources, replacing the previous language; English when the culture
        /// has no dictionary.
        /// </summary>
        public static void InitLanguageResource(string culture)
        {
            var name = (culture ?? "").Replace("-", "").ToLowerInvariant();
            ResourceDictionary dictionary;
            try
            {
                dictionary = LoadLanguage(name);
            }
            catch (IOException)
            {
                dictionary = LoadLanguage("en");
            }
            var merged = Application.Current.Resources.MergedDictionaries;
            if (_language != null)
            {
                merged.Remove(_language);
            }
            merged.Add(dictionary);
            _language = dictionary;
        }

        private static ResourceDictionary LoadLanguage(string name)
        {
            return (ResourceDictionary)Application.LoadComponent(new Uri(string.Format(LanguageUri, name), UriKind.Relative));
        }

        public static void SetBuyButtonBrush(Brush brush)
        {
            Application.Current.Resources["ComRg_BuyButtonBrush"] = brush;
        }

        public static void SetLinkBrush(Brush brush)
        {
            Application.Current.Resources["ComRg_LinkBrush"] = brush;
        }

        public static void SetLogonBanner(object banner)
        {
            _logonBanner = banner;
        }
    }
}
