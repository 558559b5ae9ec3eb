/*
 * Code-behind for a download-mode guide page with tabs and two content variants. Radio buttons
 * swap the samsungModel content between the "Template_with" and "Template_without" templates.
 * Every handler ends in UpdateLinkAndText, which sets the visibility of the exit link, the exit
 * text and the instructions from the selected tab, the active template and the current device
 * state. Loaded sets a default template and subscribes to device mode changes. Unloaded
 * unsubscribes. The command sets AutoFunction on the view model and navigates to the main
 * functions page.
 */
using DeviceService;
using ReibootForAndroid.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TS.UI.Presentations;

namespace ReibootForAndroid.Views.MainFunctionView
{
    /// <summary>
    /// DownloadGuideView.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadGuideView 
    {
        /// <summary>
        /// Resolved from the IoC container in the constructor and used only to set AutoFunction
        /// before navigating away.
        /// </summary>
        ReibootForAndroid.ViewModel.DownloadGuideViewModel vm;

        public DownloadGuideView()
        {
            this.InitializeComponent();
            this.ShowStatus = true;
            this.CanNavigate = true;
            this.strBackTextID = "main_btn_enter_download";
            vm = AppService.Core.IoC.Get<DownloadGuideViewModel>();
        }

        private void RadioHome_Click(object sender, RoutedEventArgs e)
        {
            // If the key is not found, the current template is left unchanged.
            var template = this.TryFindResource("Template_with");
            if (template != null)
            {
                this.samsungModel.ContentTemplate = template as DataTemplate;
            }
            UpdateLinkAndText();
        }

        private void RadioNoHome_Click(object sender, RoutedEventArgs e)
        {
            var template = this.TryFindResource("Template_without");
            if (template != null) 
            {
                this.samsungModel.ContentTemplate = template as DataTemplate;
            }
            UpdateLinkAndText();
        }

        private void PageBase_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The default "with" template is applied only when none is set yet, so an earlier
            // radio choice survives reloading the page.
            if (samsungModel.ContentTemplate == null)
            {
                var template = this.TryFindResource("Template_with");
                if (template != null)
                {
                    samsungModel.ContentTemplate = template as DataTemplate;
                }
            }
            UpdateLinkAndText();

            // Removing the handler before adding it keeps a single subscription even if Loaded
            // fires again without Unloaded in between.
            ReibootForAndroid.Manager.DeviceManager.GetInstance().DeviceModePropertyChanged -= DeviceConnectChange;
            ReibootForAndroid.Manager.DeviceManager.GetInstance().DeviceModePropertyChanged += DeviceConnectChange;
        }

        private void PageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            ReibootForAndroid.Manager.DeviceManager.GetInstance().DeviceModePropertyChanged -= DeviceConnectChange;
        }

        private void DeviceConnectChange(object sender, ReibootForAndroid.Manager.DeviceModeEventArg e)
        {
            // The event may be raised off the UI thread, and UpdateLinkAndText changes controls,
            // so the call is marshaled.
            AppService.Core.Execute.OnUIThread(() =>
            {
                UpdateLinkAndText();
            });
        }

        private void TabCtrl_DownloadGuide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateLinkAndText();
        }

        public RelayCommand EnterDownloadGuideCommand
        {
            get
            {
                // Each read of the property builds a new command instance.
                return new RelayCommand((p) =>
                {
                    linkExitDownload_Click();
                });
            }
        }

        private void linkExitDownload_Click()
        {
            // The value is set before navigation so that the view model already holds it when the
            // main functions page loads.
            vm.AutoFunction = 1;
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", this.Frame);
        }

        private void UpdateLinkAndText()
        {
            // Handlers such as SelectionChanged can run during InitializeComponent, before these
            // named elements are assigned, so nothing is changed until both exist.
            if (linkExitDownload != null && textExitDownload != null)
            {
                // On the first tab both exit controls are hidden, and the instructions show only
                // when the active template is the same object as the "Template_without" resource.
                if (TabCtrl_DownloadGuide.SelectedIndex == 0)
                {
                    linkExitDownload.Visibility = System.Windows.Visibility.Collapsed;
                    textExitDownload.Visibility = System.Windows.Visibility.Collapsed;

                    if (textInstructions != null)
                    {
                        if (samsungModel.ContentTemplate == this.TryFindResource("Template_without"))
                        {
                            textInstructions.Visibility = System.Windows.Visibility.Visible;
                        }else
                        {
                            textInstructions.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // On the other tabs, a device state of DEVICE shows the exit link and hides
                    // the text, and any other state does the reverse. For example, tab 1 with the
                    // device in DEVICE shows only the link.
                    if (ReibootForAndroid.Manager.DeviceManager.GetInstance().CurrentDevice.State == DeviceState.DEVICE)
                    {
                        linkExitDownload.Visibility = System.Windows.Visibility.Visible;
                        textExitDownload.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        linkExitDownload.Visibility = System.Windows.Visibility.Collapsed;
                        textExitDownload.Visibility = System.Windows.Visibility.Visible;
                    }
                    // The instructions are hidden on every tab except the first.
                    textInstructions.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
    }
}
