namespace ReibootForAndroid.Views.MainFunctionView
{
    /// <summary>
    /// Help for a phone that is connected but not recognised; back leads to the main page.
    /// </summary>
    public partial class ConnectFail : PageBase
    {
        public ConnectFail()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
        }
    }
}
