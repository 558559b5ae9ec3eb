/*
 * Notice shown before a repair. The caller reads m_bContinue after the window closes to learn
 * whether to proceed. View Reminder opens the repair-tips link and leaves the dialog open. The
 * layout switches to right-to-left for "ar-AE".
 */
using AppService.Component;
using AppService.Core;
using ReibootForAndroid.Manager;
using TS.UI.Controls;
using TSCommon;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Interaction logic for UserKnowDialog.xaml
    /// </summary>
    public partial class UserKnowDialog : ModernWindow
    {
        private ILanguageService lanService;

        /// <summary>
        /// True only after the continue button is clicked; closing the window any other way leaves
        /// it false.
        /// </summary>
        public bool m_bContinue;

        public UserKnowDialog()
        {
            m_bContinue = false;
            InitializeComponent();
            lanService = IoC.Get<ILanguageService>();
        }

        private void View_Reminder_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Passes "UserKnow" as the link argument.
            ToolkitConfigHelper.Instance().JumpLink(ProductLinkType.RepairTips, "UserKnow");
        }

        private void Repair_next_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.ClickContinueRepair, "");
            // The flag is set before Close so it is already in place when the caller reads it.
            m_bContinue = true;
            Close();
        }

        private void ModernWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (AppService.Core.IoC.Get<AppService.Component.ILanguageService>().GetString("CultureName") == "ar-AE")
            {
                this.UserKnow_Grid.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.UserKnow_Grid.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }
    }
}
