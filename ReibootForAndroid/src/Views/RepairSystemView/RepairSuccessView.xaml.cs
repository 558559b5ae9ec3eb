using System.Windows;
using System.Windows.Input;

namespace ReibootForAndroid.Views.RepairSystemView
{
    /// <summary>
    /// The repair has succeeded; both the button and the back button lead to the main page.
    /// </summary>
    public partial class RepairSuccessView : PageBase
    {
        public RepairSuccessView()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            strBackTextID = "main_btn_repair_system";
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", Frame);
        }
    }
}
