/*
 * Tracks a firmware download for a repair flow and exposes its progress, its speed and the
 * selected device's details as bindable properties, each setter raising a change notification.
 * OnActive points Web's progress and speed callbacks at this instance and resets the counters. It
 * also copies device fields from RepairSelectedViewModel through ViewModelLocator, so that view
 * model must already hold its device data. Web then calls OnProgress and OnSpeed, which rescale or
 * format the reported values. StopDownloadCommand clears IsDownloading and then asks Web to stop.
 */
using System.ComponentModel.Composition;
using ReibootForAndroid.Views;
using ReibootForAndroid.Database;
using DownloadDemo.Helper;
using TS.UI.Presentations;
using log4net;

namespace ReibootForAndroid.ViewModel
{
    [Export(typeof(RepairDownloadViewModel))]
    public class RepairDownloadViewModel : ViewModelBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(RepairDownloadViewModel).Name);

        PageBase page;
        DeviceInfoDB deviceInfoDB = null;
        public Command.Firmware FW = null;

        /// <summary>
        /// OnActive forces IsLoadCheck back to true, so this default only matters before the first
        /// activation.
        /// </summary>
        bool isLoadCheck = true;

        public bool IsLoadCheck 
        {
            get
            {
                return isLoadCheck;
            }
            set
            {
                isLoadCheck = value;
                OnNotifyPropertyChanged("IsLoadCheck");
            }
        }
        bool isDownloading = false;
        public bool IsDownloading
        {
            get
            {
                return isDownloading;
            }
            set
            {
                isDownloading = value;
                OnNotifyPropertyChanged("IsDownloading");
            }
        }
        double downloadProgressValue = 0;
        public double DownloadProgressValue
        {
            get
            {
                return downloadProgressValue;
            }
            set
            {
                downloadProgressValue = value;
                OnNotifyPropertyChanged("DownloadProgressValue");
            }
        }
        /// <summary>
        /// Nothing in this class sets the total above zero: OnActive resets it to 0 and OnProgress
        /// only scales it. DownloadProcessSize therefore stays 0 unless another caller assigns the
        /// total.
        /// </summary>
        double downloadprocessTotleSize = 0;
        public double DownloadprocessTotleSize
        {
            get
            {
                return downloadprocessTotleSize;
            }
            set
            {
                downloadprocessTotleSize = value;
                OnNotifyPropertyChanged("DownloadprocessTotleSize");
            }
        }
        double downloadprocessSize = 0;
        public double DownloadProcessSize
        {
            get
            {
                return downloadprocessSize;
            }
            set
            {
                downloadprocessSize = value;
                OnNotifyPropertyChanged("DownloadProcessSize");
            }
        }

        string downloadSpeed = string.Empty;
        public string DownloadSpeed
        {
            get
            {
                return downloadSpeed;
            }
            set
            {
                downloadSpeed = value;
                OnNotifyPropertyChanged("DownloadSpeed");
            }
        }

        bool isWaitting = false;
        public bool IsWaitting
        {
            get
            {
                return isWaitting;
            }
            set
            {
                isWaitting = value;
                OnNotifyPropertyChanged("IsWaitting");
            }
        }

        string deviceBrand = string.Empty;
        public string DeviceBrand
        {
            get
            {
                return deviceBrand;
            }
            set
            {
                deviceBrand = value;
                OnNotifyPropertyChanged("DeviceBrand");
            }
        }

        string deviceSeries = string.Empty;
        public string DeviceSeries
        {
            get
            {
                return deviceSeries;
            }
            set
            {
                deviceSeries = value;
                OnNotifyPropertyChanged("DeviceSeries");
            }
        }

        string deviceModel = string.Empty;
        public string DeviceModel
        {
            get
            {
                return deviceModel;
            }
            set
            {
                deviceModel = value;
                OnNotifyPropertyChanged("DeviceModel");
            }
        }

        string _deviceIMEI = string.Empty;
        public string DeviceIMEI
        {
            get
            {
                return _deviceIMEI;
            }
            set
            {
                _deviceIMEI = value;
                OnNotifyPropertyChanged("DeviceIMEI");
            }
        }

        string deviceCountry = string.Empty;
        public string DeviceCountry
        {
            get
            {
                return deviceCountry;
            }
            set
            {
                deviceCountry = value;
                OnNotifyPropertyChanged("DeviceCountry");
            }
        }

        string deviceOperator = string.Empty;
        public string DeviceOperator
        {
            get
            {
                return deviceOperator;
            }
            set
            {
                deviceOperator = value;
                OnNotifyPropertyChanged("DeviceOperator");
            }
        }

        string deviceCsc = string.Empty;
        public string DeviceCsc
        {
            get
            {
                return deviceCsc;
            }
            set
            {
                deviceCsc = value;
                OnNotifyPropertyChanged("DeviceCsc");
            }
        }
        string firmwareFullPath = string.Empty;
        public string FirmwareFullPath
        {
            get
            {
                return firmwareFullPath;
            }
            set
            {
                firmwareFullPath = value;
                OnNotifyPropertyChanged("FirmwareFullPath");
            }
        }

        public override void OnActive()
        {
            // These are plain assignments, so they replace any handlers Web held before, and the
            // most recently activated instance receives the callbacks.
            Web.OnProgress = OnProgress;
            Web.OnSpeed = OnSpeed;

            // The counters return to zero on every activation, so a revisited page starts from an
            // empty bar.
            IsDownloading = true;
            IsLoadCheck = true;
            DownloadProgressValue = 0d;
            DownloadProcessSize = 0d;
            DownloadprocessTotleSize = 0d;
            // DeviceInfo must already be set on RepairSelectedViewModel, because the following
            // lines read its fields without a null check.
            deviceInfoDB = ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo;
            DeviceBrand = deviceInfoDB.manufacturer;
            DeviceSeries = deviceInfoDB.device_name;
            DeviceModel = deviceInfoDB.model;
            DeviceCountry = deviceInfoDB.contry;
            DeviceOperator = deviceInfoDB.carrier;
            DeviceCsc = deviceInfoDB.csc;
            // The IMEI comes from the selected view model itself, not from the device record.
            DeviceIMEI = ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceIMEI;
        }

        /// <summary>
        /// Formats a numeric speed string for display. For example, "2.5" parses to 2.5, is
        /// multiplied by 1024 to give 2560, is passed to GetStringFromSize and gets a "/s" suffix.
        /// Text that does not parse, including null or empty, shows "0/s", and parsing follows the
        /// current culture's number format.
        /// </summary>
        private void OnSpeed(string value)
        {
            double speed;

            if (double.TryParse(value, out speed))
            {
                DownloadSpeed = ReibootForAndroid.Helper.Common.GetStringFromSize(speed * 1024) + "/s";
            }
            else
            {
                DownloadSpeed = "0/s";
            }
        }

        /// <summary>
        /// Maps a 0 to 100 percentage onto a 5 to 100 bar, so the bar shows a visible start. For
        /// value 50, 95 × 50 / 100 + 5 = 52.5, and with a total of 200 the size becomes 200 × 52.5
        /// / 100 = 105. The 95d literal keeps the arithmetic in floating point, so nothing is
        /// truncated.
        /// </summary>
        private void OnProgress(int value)
        {
            // Zero and negative reports are ignored, so the bar keeps its last value, which is 0
            // right after activation.
            if (value > 0)
            {
                DownloadProgressValue = (95d * value) / 100 + 5;
                DownloadProcessSize = (DownloadprocessTotleSize * DownloadProgressValue) / 100;
            }
        }

        public RelayCommand StopDownloadCommand
        {
            get
            {
                // A fresh command object is returned on every read of this property.
                return new RelayCommand((p) =>
                {
                    // The page reads IsDownloading once Download returns, to tell a stop from a failure.
                    IsDownloading = false;
                    Web.Stop();
                });
            }
        }

        public override void OnDeactive()
        {
            base.OnDeactive();
        }
    }
}
