/*
 * Holds a lazily created singleton with the discount code offer and the flags that decide whether
 * it is shown. RefreshDiscountCode fetches the offer as JSON, stores its body, reads the stored
 * never-show setting and starts downloading the offer image in the background. The completion
 * handler then records the local image path on the stored code. IsDiplayDiscountCode combines the
 * flags, so it is only true after a buy request has set IsHasOperation.
 */
using CommonRegister.Helpers;
using ReibootForAndroid.Models;
using TS.Downloader;
using Newtonsoft.Json;
using TS.MvvmLight;
using TSCommon;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace ReibootForAndroid.Helper
{
    public class DiscountCodeHelper : BindBase
    {
        static DiscountCodeHelper _instance;
        static readonly object _objLock = new object();

        private DiscountCodeHelper()
        {

        }

        /// <summary>
        /// Double-checked locking creates a single instance even when several threads read the
        /// property at the same time.
        /// </summary>
        public static DiscountCodeHelper Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_objLock)
                    {
                        if (null == _instance)
                        {
                            _instance = new DiscountCodeHelper();
                        }
                    }
                }
                return _instance;
            }
        }


        private DiscountCode _discountCode;

        /// <summary>
        /// Set by the buy handler in ComRegisterHelper. It is one of the conditions for showing the
        /// code.
        /// </summary>
        public bool IsHasOperation { get; set; }

        /// <summary>
        /// Raises a change notification only when the new value differs from the stored one.
        /// </summary>
        public DiscountCode DiscountCode
        {
            get { return _discountCode; }
            set
            {
                if (_discountCode != value)
                {
                    _discountCode = value;
                    RaisePropertyChanged("DiscountCode");
                }
            }
        }

        private bool _isNeverDisplay;

        public bool IsNeverDisplay
        {
            get { return _isNeverDisplay; }
            set
            {
                if (_isNeverDisplay != value)
                {
                    _isNeverDisplay = value;
                    RaisePropertyChanged("IsNeverDisplay");
                }
            }
        }

        /// <summary>
        /// Worked out again on each read: it is true only when display is allowed, the product is
        /// unregistered, a code is loaded and a buy action has happened.
        /// </summary>
        public bool IsDiplayDiscountCode
        {
            get { return !IsNeverDisplay && !NewRegisterBuyHelper.IsRegisted && DiscountCode != null && IsHasOperation; }
        }

        /// <summary>
        /// An async void method, so callers cannot await it and it returns before the fetch
        /// finishes.
        /// </summary>
        public async void RefreshDiscountCode()
        {
            // Once a code is stored, later calls do nothing, so at most one successful fetch takes
            // place.
            if (!MainAssemblyHelper.IsNXZ && !NewRegisterBuyHelper.IsRegisted && DiscountCode == null)
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<DiscountCodeResult>(await MultiDownloadClient.GetHtmlContent($"https://apiw.peldabex.com/api/v1/activity/config/{__nca5b25da1ca0d18ff8ad9751.Instance().GetMainPID()}", 15000));
                    // A null result or a status other than 200 leaves DiscountCode null.
                    DiscountCode = result != null && result.Status == 200 ? result.Body : null;
                    if (DiscountCode != null)
                    {
                        // The saved never-show choice is only read once a code exists.
                        IsNeverDisplay = RegistryHelper.IsNeverAccess<OtherOpeartionType>(OtherOpeartionType.DiscountCode);

                        if (!string.IsNullOrWhiteSpace(DiscountCode.Image))
                        {
                            var downloader = new MultiDownloadClient();
                            downloader.DownloadFileCompleted += OnDownloadFileCompleted;
                            downloader.AutoReconnectTimes = 3;
                            downloader.Timeout = 5000;
                            // The image is saved under a config folder beside the entry assembly,
                            // with 3 reconnect attempts and a 5000 ms timeout.
                            downloader.DownloadFileAsync(DiscountCode.Image, Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "config"));
                        }
                        
                    }
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// A failed download leaves LocalImage unset.
        /// </summary>
        private void OnDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                return;
            }
            MultiDownloadClient downloader = sender as MultiDownloadClient;
            // Gets null when the sender is not a MultiDownloadClient.
            DiscountCode.LocalImage = downloader?.FilePath;
        }

        /// <summary>
        /// Hides the code for this session. It only raises a change notification the first time it
        /// is called.
        /// </summary>
        public void DisableDisplay()
        {
            if (!IsNeverDisplay)
            {
                IsNeverDisplay = true;
            }
        }
    }
}
