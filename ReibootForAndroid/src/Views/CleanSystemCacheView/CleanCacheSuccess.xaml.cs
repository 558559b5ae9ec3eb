using System.Windows;
using System.Windows.Input;
using AppService.Component;
using AppService.Core;
using TSCommon;
using ReibootForAndroid.Controls;



namespace ReibootForAndroid.Views.CleanSystemCacheView
{
    /// <summary>
    /// CleanCacheSuccess.xaml 的交互逻辑
    /// </summary>
    public partial class CleanCacheSuccess : PageBase
    {
        private ILanguageService lanService;

        /// <summary>
        /// 清理缓存成功页面初始化
        /// </summary>
        public CleanCacheSuccess()
        {
            InitializeComponent();
            ShowStatus = true;
            CanNavigate = true;
            strBackTextID = "main_btn_clean_cache";
            // BackParam and btn_back both return to the main menu.
            BackParam = "/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml";
            lanService = IoC.Get<ILanguageService>();
        }

        /// <summary>
        ///  返回主页面
        /// </summary>
        /// <param name="sender">触发事件sender</param>
        /// <param name="e">触发事件</param>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", Frame);
        }

        /// <summary>
        /// ToolkitConfigHelper decides the share target. Only the type and the "Facebook" key are passed
        /// here.
        /// </summary>
        private void btn_share_Click(object sender, RoutedEventArgs e)
        {
            ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.ShareLink, "Facebook");
        }
    }
}
