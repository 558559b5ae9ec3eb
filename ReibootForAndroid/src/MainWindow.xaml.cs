using ReibootForAndroid.Dialog;
using ReibootForAndroid.Helper;
using ReibootForAndroid.Views;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using TS.UI.Controls;

namespace ReibootForAndroid
{
    /// <summary>
    /// The program's window: a frame showing one page at a time, from the main functions on. A page
    /// that shows its status gets a back button labelled with its strBackTextID text. A page may
    /// keep the frame (CanNavigate) and is asked before the window closes (TryClose). The account
    /// button opens the account part; the discount offer shows in a corner.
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
            DiscountCodeHelper.Instance.PropertyChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(UpdateDiscount));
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

        private void btnAccount_Click(object sender, RoutedEventArgs e)
        {
            ComRegisterHelper.AccountCenter();
        }

        /// <summary>
        /// The window is active again when a dialog over it closes, such as the register prompt,
        /// after which the discount may show or go.
        /// </summary>
        private void MainWindow_Activated(object sender, EventArgs e)
        {
            UpdateDiscount();
        }

        private void Discount_Changed(object sender, DataTransferEventArgs e)
        {
            UpdateDiscount();
        }

        /// <summary>
        /// The discount shows while DiscountCodeHelper says so and its image is downloaded.
        /// </summary>
        private void UpdateDiscount()
        {
            DiscountCodeHelper helper = DiscountCodeHelper.Instance;
            discount.Visibility = helper.IsDiplayDiscountCode && !string.IsNullOrEmpty(helper.DiscountCode.LocalImage) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Discount_Click(object sender, MouseButtonEventArgs e)
        {
            RegisterLimitDialog.OpenBuyPage(null);
        }

        private void DiscountClose_Click(object sender, RoutedEventArgs e)
        {
            DiscountCodeHelper.Instance.DisableDisplay();
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            PageBase page = frame.Content as PageBase;
            e.Cancel = page != null && !page.TryClose();
        }
    }
}
