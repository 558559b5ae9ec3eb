using System.Windows;
using System.Windows.Input;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// Start of the system repair: what it does, and a button to choose the device.
    /// </summary>
    public partial class RepairMainView : PageBase
    {
        public RepairMainView()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            strBackTextID = "main_btn_repair_system";
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/RepairSystemView/RepairSelectedView.xaml", Frame);
        }
    }
}
