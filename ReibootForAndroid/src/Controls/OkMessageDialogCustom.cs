/*
 * Shows modal message dialogs, built on MessageDialog, that carry a single OK button. Each static
 * Show method builds a dialog whose content is a wrapping BBCodeBlock of the given text. It
 * switches the layout to right-to-left for the ar-AE culture, sizes the height to the content,
 * then calls SetIcon, SetButtonStyle and GetButtons before ShowDialog, and returns the dialog's
 * MessageBoxResult. The OK button is created on the first read of Okbutton and then cached, so the
 * style, the button list and any caption override all act on that same instance.
 */
using AppService.Core;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TS.UI.Controls;
using AppService.Component;
using MessageBoxButton = TS.UI.Controls.MessageBoxButton;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ReibootForAndroid.Controls
{
    public class OkMessageDialogCustom : MessageDialog
    {
        /// <summary>
        /// Backing field for Okbutton; it stays null until the property is first read.
        /// </summary>
        private Button okButton;

        public Button Okbutton
        {
            get
            {
                // The button is built on the first read from the btn_ok resource text and
                // MessageBoxResult.Ok, and every later read returns the cached instance.
                // FindResource throws if the key is missing.
                if (this.okButton == null)
                {
                    this.okButton = base.CreateCloseDialogButton(Application.Current.FindResource("btn_ok").ToString(), true, false, MessageBoxResult.Ok);
                }
                return this.okButton;
            }
        }

        #region MessageBox

        /// <summary>
        /// Yields only the OK button, whatever button value is passed. Because this is an iterator,
        /// Okbutton is read only when Buttons enumerates the sequence, not when GetButtons is
        /// called.
        /// </summary>
        protected static IEnumerable<Button> GetButtons(OkMessageDialogCustom owner, MessageBoxButton button)
        {
            yield return owner.Okbutton;
        }

        protected override void SetIcon(MessageBoxImage image)
        {
            // A new Image is created on every call, replacing any earlier ImageData.
            ImageData = new Image();
            // Hand, Exclamation and Asterisk share icon_Information2. In the WPF enum, Error and
            // Stop equal Hand, Warning equals Exclamation and Information equals Asterisk, so they
            // take the same branches. Any value outside these cases leaves the new Image with no
            // Source.
            switch (image)
            {
                case MessageBoxImage.None:
                    ImageData.Source = Application.Current.FindResource("icon_Ok2") as BitmapImage;
                    break;
                case MessageBoxImage.Hand:
                    ImageData.Source = Application.Current.FindResource("icon_Information2") as BitmapImage;
                    break;
                case MessageBoxImage.Question:
                    ImageData.Source = Application.Current.FindResource("icon_QuestionExtend") as BitmapImage;
                    break;
                case MessageBoxImage.Exclamation:
                    ImageData.Source = Application.Current.FindResource("icon_Information2") as BitmapImage;
                    break;
                case MessageBoxImage.Asterisk:
                    ImageData.Source = Application.Current.FindResource("icon_Information2") as BitmapImage;
                    break;
            }
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        protected override void SetButtonStyle(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.Ok:
                    // TryFindResource returns null for a missing key, and the as-cast gives null
                    // for a resource that is not a Style, so the button then falls back to its
                    // default style. Any other button value leaves the style unchanged.
                    this.Okbutton.Style = Application.Current.TryFindResource("messageDialog_okButtonStyle") as System.Windows.Style;
                    break;
                default:
                    break;
            }
        }

        #region Shows
        /// <summary>
        /// 自定义messagebox对话框，只有一个确定按钮
        /// </summary>
        public static MessageBoxResult ShowMessage(string text, string title = "", MessageBoxButton boxButton = MessageBoxButton.OK, MessageBoxImage boxImage = MessageBoxImage.None)
        {
            var dialog = new OkMessageDialogCustom()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap, }
            };
            {
                // Only the exact culture name ar-AE switches the dialog to right-to-left; every
                // other culture keeps the default direction.
                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dialog.FlowDirection = FlowDirection.RightToLeft;
                }

                dialog.SizeToContent = SizeToContent.Height;
                // SetButtonStyle runs before Buttons is assigned, and its read of Okbutton creates
                // the cached button that GetButtons later yields, so the style lands on the button
                // that is shown.
                dialog.SetIcon(boxImage);
                dialog.SetButtonStyle(boxButton);
                dialog.Buttons = GetButtons(dialog, boxButton);
                dialog.ShowDialog();
                // Read after ShowDialog returns, so it holds the result left by however the dialog
                // was closed.
                return dialog.MessageBoxResult;
            }
        }

        public static MessageBoxResult ShowMessageEx(string text, string title, MessageBoxButton boxButton, MessageBoxImage boxImage, string btnText)
        {
            var dialog = new OkMessageDialogCustom()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap, }
            };
            {
                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dialog.FlowDirection = FlowDirection.RightToLeft;
                }

                dialog.SizeToContent = SizeToContent.Height;
                dialog.SetIcon(boxImage);
                dialog.SetButtonStyle(boxButton);
                dialog.Buttons = GetButtons(dialog, boxButton);
                // The caption is replaced after the button list is assigned. Since Okbutton
                // returns the cached instance, btnText replaces the btn_ok text on the button that
                // is actually shown.
                dialog.Okbutton.Content = btnText;
                dialog.ShowDialog();
                return dialog.MessageBoxResult;
            }
        }

        /// <summary>
        /// 验证失败提示框
        /// </summary>
        public static MessageBoxResult FailedShowMessage(string text, string title, out OkMessageDialogCustom dialog)
        {
            dialog = new OkMessageDialogCustom()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap, },
            };
            {
                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dialog.FlowDirection = FlowDirection.RightToLeft;
                }
                dialog.SizeToContent = SizeToContent.Height;
                // Failure dialogs always use the Asterisk icon (icon_Information2) and the Ok
                // button style, and take no icon or button choice from the caller.
                dialog.SetIcon(MessageBoxImage.Asterisk);
                dialog.SetButtonStyle(MessageBoxButton.Ok);
                dialog.Buttons = GetButtons(dialog, MessageBoxButton.Ok);
                dialog.ShowDialog();
                MessageBoxResult result = dialog.MessageBoxResult;
                // The out parameter is set back to null before returning, so after the call the
                // caller's variable holds null rather than the closed dialog.
                dialog = null;
                return result;
            }
        }
        public static MessageBoxResult FailedShowMessage(string text, string title)
        {
            var dialog = new OkMessageDialogCustom()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap, }
            };
            {
                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dialog.FlowDirection = FlowDirection.RightToLeft;
                }

                dialog.SizeToContent = SizeToContent.Height;
                dialog.SetIcon(MessageBoxImage.Asterisk);
                dialog.SetButtonStyle(MessageBoxButton.Ok);
                dialog.Buttons = GetButtons(dialog, MessageBoxButton.Ok);
                dialog.ShowDialog();
                return dialog.MessageBoxResult;
            }
        }
        #endregion
    }
}
