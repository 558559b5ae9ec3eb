/*
 * Page shown when a system cache clean ends in failure; it keeps navigation allowed and leads back
 * to the main functions page.
 */
using System.Windows;
using System.Windows.Input;


namespace ReibootForAndroid.Views.CleanSystemCacheView
{
    /// <summary>
    /// CleanCacheFail.xaml 的交互逻辑
    /// </summary>
    public partial class CleanCacheFail : PageBase
    {
        public CleanCacheFail()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
        }

        /// <summary>
        /// 返回按钮的事件处理函数  返回主页面
        /// </summary>
        /// <param name="sender">触发事情</param>
        /// <param name="e">触发事件参数</param>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            // Runs the GoToPage command against this page's Frame, with the same path the
            // constructor stores in BackParam.
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", Frame);
        }
    }
}
