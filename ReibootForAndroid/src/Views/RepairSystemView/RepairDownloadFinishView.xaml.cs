/*
 * Page shown once the firmware has downloaded. It fills the device summary labels from the device
 * selection view model on load and again when the language changes. Its fix button checks
 * registration and the device allowance, then shows a precondition dialog that can lead on to the
 * download mode page.
 */
using AppService.Component;
using ReibootForAndroid.Database;
using ReibootForAndroid.Dialog;
using ReibootForAndroid.Manager;
using ReibootForAndroid.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// RepairDownloadFinishView.xaml 的交互逻辑
    /// </summary>
    public partial class RepairDownloadFinishView : PageBase
    {
        private ILanguageService lanService;
        public RepairDownloadFinishView()
        {
            InitializeComponent();
            this.ShowStatus = true;
            this.CanNavigate = true;
            this.BackParam = "/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml";

            lanService = AppService.Core.IoC.Get<ILanguageService>();
            // Subscribed for the page's lifetime so the labels are rebuilt in the new language.
            // The handler repeats the text building done in the Loaded handler.
            lanService.LanguageChangedEvent += LanguageService_LanguageChanged;
        }
        /// <summary>
        /// Each label is a localized prefix, a space and the matching field of the selected device
        /// record, so the record must be non-null here.
        /// </summary>
        void LanguageService_LanguageChanged(object sender, EventArgs e)
        {
            DeviceInfoDB deviceInfo = ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo;
            textBrand.Text = lanService.GetString("repair_download_download_brand") + " " + deviceInfo.manufacturer;
            textSeries.Text = lanService.GetString("repair_download_download_series") + " " + deviceInfo.device_name;
            textModel.Text = lanService.GetString("repair_download_download_model") + " " + deviceInfo.model;
            textCountry.Text = lanService.GetString("repair_download_download_country") + " " + deviceInfo.contry;
            textCarrier.Text = lanService.GetString("repair_download_download_operator") + " " + deviceInfo.carrier;
        }
        /// <summary>
        /// Shows the precondition dialog modally and navigates forward only if its m_bContinue flag
        /// is set after it closes; otherwise the user stays on this page.
        /// </summary>
        private void UserKnowDialog()
        {
            var userKnowDialog = new UserKnowDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            userKnowDialog.ShowDialog();
            if (userKnowDialog.m_bContinue)
            {
                NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairEnterDownloadView.xaml", Frame);
            }
        }

        /// <summary>
        /// An unregistered user gets only the purchase dialog and the click ends there.
        /// </summary>
        private void btnFixNow_Click(object sender, RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.ClickStartRepair, "");
            if (!CommonRegister.Helpers.NewRegisterBuyHelper.IsRegisted)
            {
                var dialog = new RegisterLimitDialog();
                dialog.SetAction(GAction.AndroidBuy);
                dialog.Owner = Application.Current.MainWindow;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.ShowDialog();
                return;
            }
            var userInfo = CommonRegister.Helpers.NewRegisterBuyHelper.UserInfo;
            // deviceLimited ends true in three cases: total_devices is -1, the current device's
            // ECID is already recorded, or used_devices is below total_devices. If userInfo or
            // auth is null it stays false. For example, 3 used of 3 total with an unrecorded
            // device leaves it false.
            bool deviceLimited = false;
            if (userInfo != null && userInfo.auth != null)
            {
                var totalDevices = userInfo.auth.total_devices;
                if (-1 == totalDevices)
                {
                    deviceLimited = true;
                }
                else if (CommonRegister.Helpers.NewRegisterBuyHelper.ExistDeviceID(Manager.DeviceManager.GetInstance().CurrentDevice.ECID))
                {
                    deviceLimited = true;
                }
                else if (userInfo.auth.used_devices < totalDevices)
                {
                    deviceLimited = true;
                }
            }
            // Only a false value shows the device-limit dialog and stops; a true value goes on to
            // the precondition dialog.
            if (!deviceLimited)
            {
                //show device-limited window
                CommonRegister.Helpers.NewRegisterBuyHelper.ShowDeviceLimitDialog();
                return;
            }
            //显示操作前提条件警告对话框
            UserKnowDialog();
        }

        private void PageBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Reports the page view, then fills the labels in the current language.
            Manager.SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.DownloadCompletedPage, "");
            DeviceInfoDB deviceInfo = ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo;
            textBrand.Text = lanService.GetString("repair_download_download_brand") + " " + deviceInfo.manufacturer;
            textSeries.Text = lanService.GetString("repair_download_download_series") + " " + deviceInfo.device_name;
            textModel.Text = lanService.GetString("repair_download_download_model") + " " + deviceInfo.model;
            textCountry.Text = lanService.GetString("repair_download_download_country") + " " + deviceInfo.contry;
            textCarrier.Text = lanService.GetString("repair_download_download_operator") + " " + deviceInfo.carrier;
        }
    }
}
