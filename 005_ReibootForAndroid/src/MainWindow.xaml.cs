using ReibootForAndroid.Dialog;
using ReibootForAndroid.Helper;
using ReibootForAndroid.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using TS.UI.Controls;

namespace ReibootForAndroid
{
    /// <summary>
    /// The program's window: a frame showing one page at a time, from the main functions on. A page
    /// that shows its status gets a back button labelled with its strBackTextID text. A page may
    /// keep the frame (CanNavigate) and is asked before the window closes (TryClose).
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Title = ComRegisterHelper.ProductInfo?.ProductName;
            frame.Navigating += (sender, e) =>
            {
                PageBase page = frame.Content as PageBase;
                e.Cancel = page != null && !page.CanNavigate;
            };
            frame.Navigated += Frame_Navigated;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", frame);
            new StartLoadingDialog() { Owner = this }.ShowDialog();
        }

        private void Frame_Navigated(object sender, EventArgs e)
        {
            PageBase page = frame.Content as PageBase;
            if (page == null)
            {
                return;
            }
            page.Frame = frame;
            btnBack.Visibility = page.ShowStatus && page.CanBrowseBack ? Visibility.Visible : Visibility.Collapsed;
            btnBack.SetResourceReference(ContentProperty, page.strBackTextID ?? "btn_back");
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            PageBase page = frame.Content as PageBase;
            if (page != null && page.TryClose())
            {
                page.BrowseBack();
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            PageBase page = frame.Content as PageBase;
            e.Cancel = page != null && !page.TryClose();
        }
    }
}
