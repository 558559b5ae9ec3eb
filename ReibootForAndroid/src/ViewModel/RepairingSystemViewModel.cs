/*
 * Fronts the RepairManager singleton for a system repair screen and only lets a repair start after
 * initialisation has succeeded. InitRepair calls the manager's device initialisation only while
 * IsInitRepair is false and stores the result, so a success is not repeated and a failure can be
 * retried. StartRepair returns false until that flag is true. Progress, download-mode count and
 * exit calls pass straight through to the manager.
 */
using System.ComponentModel.Composition;
using ReibootForAndroid.Views;
using ReibootForAndroid.Manager;

namespace ReibootForAndroid.ViewModel
{
    [Export(typeof(RepairingSystemViewModel))]
    public class RepairingSystemViewModel : ViewModelBase
    {
        PageBase page;
        double repairPbValue = 0;

        public double RepairPbValue
        {
            get
            {
                return repairPbValue;
            }
            set
            {
                repairPbValue = value;
                OnNotifyPropertyChanged("RepairPbValue");
            }
        }

        /// <summary>
        /// Unlike RepairPbValue, IsRepairDevice and IsInitRepair raise no change notification, so
        /// bound views do not refresh when they change.
        /// </summary>
        bool isRepairDevice;
        public bool IsRepairDevice
        {
            get
            {
                return isRepairDevice;
            }
            set
            {
                isRepairDevice = value;
            }
        }
        bool isInitRepair;
        public bool IsInitRepair
        {
            get
            {
                return isInitRepair;
            }
            set
            {
                isInitRepair = value;
            }
        }
        public RepairingSystemViewModel()
        {
            IsInitRepair = false;
            IsRepairDevice = false;
        }
        public void StartCheckDownloading() 
        {
            RepairManager.GetInstance().StartCheckDownloading ();
        }
        public void InitRepair(bool bShowWindow) 
        {
            if (IsInitRepair == false)
            {
                IsInitRepair = RepairManager.GetInstance().InitRepairDevice (bShowWindow);
            }
        }

        public bool StartRepair(string firmPath) 
        {
            if (IsInitRepair == false)
            {
                return false;
            }

            RepairPbValue = 0;//初始化进度条

            // The finish check starts whether or not StartRepairDevice reported success, and the
            // start result is returned afterwards.
            bool bStart = RepairManager.GetInstance().StartRepairDevice(firmPath, false);
            RepairManager.GetInstance().StartCheckRepairFinish();
            return bStart;
        }
        /// <summary>
        /// Returns the manager's value unchanged; this method does not copy it into RepairPbValue.
        /// </summary>
        public int GetRepairingProgress() 
        {
            return RepairManager.GetInstance().GetRepairingProgress ();
        }
        public int GetDownloadingModeCount() 
        {
            return RepairManager.GetInstance().GetDownloadingModeCount();
        }
        public bool ExitDownloadingModeNow() 
        {
            return RepairManager.GetInstance().ExitDownloadingModeNow ();
        }
    }
}
