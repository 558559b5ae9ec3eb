/*
 * Page whose tab control is set on load from the connected device's manufacturer; its back target
 * is the main functions page.
 */
using ReibootForAndroid.Manager;
using System.Windows;

namespace ReibootForAndroid.Views.ExitRecoveryModeView
{
    /// <summary>
    /// ExitRecoveryMode.xaml 的交互逻辑
    /// </summary>
    public partial class ExitRecoveryMode : PageBase
    {
        public ExitRecoveryMode()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            strBackTextID = "main_btn_exit_recovery";
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
        }

        private void ExitRecoveryMode_Loaded(object sender, RoutedEventArgs e)
        {
            // Tab 2 stays selected when there is no device info or the manufacturer is neither
            // Samsung nor Huawei.
            TabCtrl_Brand.SelectedIndex = 2;
            if (DeviceManager.GetInstance().CurrentDevice.Info != null)
            {
                string sBrand = DeviceManager.GetInstance().CurrentDevice.Info.Manufacture;
                // Upper-casing makes the match ignore case, so "Samsung" or "samsung" both select
                // tab 0.
                sBrand = sBrand.ToUpper();
                if (sBrand == "SAMSUNG")
                {
                    TabCtrl_Brand.SelectedIndex = 0;
                }
                else if (sBrand == "HUAWEI")
                {
                    TabCtrl_Brand.SelectedIndex = 1;
                }
            }
        }
    }
}
