/*
 * Collects a brand, device name and model typed by the user and sends them as one analytics event,
 * followed by a submit-time event. It then shows a confirmation message and closes. Submit starts
 * disabled; the three text-changed handlers enable it once any field holds non-whitespace text. On
 * load, the grid and the three text boxes are flipped to right-to-left for the "ar-AE" culture.
 */
using AppService.Component;
using AppService.Core;
using ReibootForAndroid.Controls;
using ReibootForAndroid.Manager;
using System.Windows;
using System.Windows.Controls;
using TS.UI.Controls;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Interaction logic for SendDeviceInfoDialog.xaml
    /// </summary>
    public partial class SendDeviceInfoDialog : ModernWindow
    {
        private ILanguageService lanService;

        public SendDeviceInfoDialog()
        {
            InitializeComponent();
            lanService = IoC.Get<ILanguageService>();
            // Stays disabled until a text-changed handler finds non-blank input.
            btn_submit.IsEnabled = false;
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Text alignment is set on each box explicitly, alongside the grid's FlowDirection, so
            // it matches the chosen direction.
            if (AppService.Core.IoC.Get<AppService.Component.ILanguageService>().GetString("CultureName") == "ar-AE")
            {
                this.SendDeviceInfo_Grid.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                this.textbox_brand.TextAlignment = System.Windows.TextAlignment.Right;
                this.textbox_device_name.TextAlignment = System.Windows.TextAlignment.Right;
                this.textbox_model.TextAlignment = System.Windows.TextAlignment.Right;
            }
            else
            {
                this.SendDeviceInfo_Grid.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                this.textbox_brand.TextAlignment = System.Windows.TextAlignment.Left;
                this.textbox_device_name.TextAlignment = System.Windows.TextAlignment.Left;
                this.textbox_model.TextAlignment = System.Windows.TextAlignment.Left;
            }
        }

        private void btn_Submit_DeviceInfo(object sender, RoutedEventArgs e)
        {
            // TrimStart(" ") strips only leading spaces. TrimEnd with an empty array strips all
            // trailing whitespace. For example, "  Acme \t" becomes "Acme", but "\tAcme" keeps its
            // leading tab.
            string brand = textbox_brand.Text.TrimStart(" ".ToCharArray()).TrimEnd("".ToCharArray());
            string device_name = textbox_device_name.Text.TrimStart(" ".ToCharArray()).TrimEnd("".ToCharArray());
            string model = textbox_model.Text.TrimStart(" ".ToCharArray()).TrimEnd("".ToCharArray());

            // Empty fields still leave their separators: brand "Acme" with the other two fields
            // empty gives "Acme--".
            string content = brand + "-" + device_name + "-" + model;

            // The typed values travel only as the label of this first event; the submit-time event
            // that follows has an empty label.
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.SubmitDeviceInformation, content);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.AndroidRepair, GAction.SubmitTime, "");

            OkMessageDialogCustom.ShowMessage(lanService.GetString("send_device_message_complete"));
            this.Close();
        }

        private void tb_brand_Changed(object sender, TextChangedEventArgs e)
        {
            // This condition is repeated in all three handlers. Trim treats whitespace-only fields
            // as empty, so submit is enabled when at least one field has a visible character.
            if (textbox_brand.Text.Trim() == "" && textbox_model.Text.Trim() == "" && textbox_device_name.Text.Trim() == "")
            {
                btn_submit.IsEnabled = false;
            }
            else
            {
                btn_submit.IsEnabled = true;
            }
        }

        private void tb_name_Changed(object sender, TextChangedEventArgs e)
        {
            // Same rule as the brand handler, run on device-name edits.
            if (textbox_brand.Text.Trim() == "" && textbox_model.Text.Trim() == "" && textbox_device_name.Text.Trim() == "")
            {
                btn_submit.IsEnabled = false;
            }
            else
            {
                btn_submit.IsEnabled = true;
            }
        }

        private void tb_model_Changed(object sender, TextChangedEventArgs e)
        {
            // Same rule again, run on model edits.
            if (textbox_brand.Text.Trim() == "" && textbox_model.Text.Trim() == "" && textbox_device_name.Text.Trim() == "")
            {
                btn_submit.IsEnabled = false;
            }
            else
            {
                btn_submit.IsEnabled = true;
            }
        }
    }
}
