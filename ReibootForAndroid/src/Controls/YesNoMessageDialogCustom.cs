/*
 * Builds a MessageDialog whose body is a wrapping BBCodeBlock of the text, sized to its content in
 * height, with right-to-left flow for the Arabic culture. Button captions and icons come from
 * application resources, so those keys must exist or FindResource throws.
 */
using AppService.Component;
using AppService.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TS.UI.Controls;
using MessageBoxButton = TS.UI.Controls.MessageBoxButton;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ReibootForAndroid.Controls
{
    /// <summary>
    /// Message dialog with a Yes and a No button; ShowMessage returns Yes or No (None when the
    /// window is closed otherwise).
    /// </summary>
    public class YesNoMessageDialogCustom : MessageDialog
    {
        protected static IEnumerable<Button> GetButtons(YesNoMessageDialogCustom owner)
        {
            // The iterator creates the buttons only when Buttons is enumerated, each tied to its
            // own MessageBoxResult.
            yield return owner.CreateCloseDialogButton(Application.Current.FindResource("btn_yes").ToString(), true, false, MessageBoxResult.Yes);
            yield return owner.CreateCloseDialogButton(Application.Current.FindResource("btn_no").ToString(), false, true, MessageBoxResult.No);
        }

        protected override void SetIcon(MessageBoxImage image)
        {
            ImageData = new Image();
            // Only Question gets its own icon; every other MessageBoxImage value shares the
            // information icon.
            if (image == MessageBoxImage.Question)
            {
                ImageData.Source = Application.Current.FindResource("icon_QuestionExtend") as BitmapImage;
            }
            else
            {
                ImageData.Source = Application.Current.FindResource("icon_Information2") as BitmapImage;
            }
        }

        public static MessageBoxResult ShowMessage(string text, string title, MessageBoxButton boxButton, MessageBoxImage boxImage)
        {
            var dialog = new YesNoMessageDialogCustom()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap, }
            };
            // Compares the language service's CultureName string; only exactly "ar-AE" switches
            // the flow direction.
            if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
            {
                dialog.FlowDirection = FlowDirection.RightToLeft;
            }
            dialog.SizeToContent = SizeToContent.Height;
            dialog.SetIcon(boxImage);
            dialog.SetButtonStyle(boxButton);
            // Whatever boxButton asks for, this assignment gives the dialog the Yes and No pair.
            dialog.Buttons = GetButtons(dialog);
            dialog.ShowDialog();
            // Read after ShowDialog returns, once the window has closed.
            return dialog.MessageBoxResult;
        }
    }
}
