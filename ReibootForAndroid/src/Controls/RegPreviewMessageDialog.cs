/*
 * Shows a modal registration prompt with three buttons: buy, register later and register, which
 * carry MessageBoxResult Cancel, No and OK respectively. Each ShowMessage overload builds a dialog
 * with wrapping BBCode content and switches to right-to-left for ar-AE. It then stores the caption
 * strings, sets the Asterisk icon, applies the CustomButtons styles, assigns the buttons in buy,
 * later, register order, shows the dialog and returns its result. Each button is created once and
 * cached, but its getter reapplies size, margin and alignment on every read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TS.UI.Controls;
using System.Collections.Generic;
using AppService.Core;
using AppService.Component;
using MessageBoxButton = TS.UI.Controls.MessageBoxButton;
using MessageBoxResult = TS.UI.Controls.MessageBoxResult;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ReibootForAndroid.Controls
{
    public class RegPreviewMessageDialog : MessageDialog
    {
        #region  Field

        /// <summary>
        /// Backing fields for the three button properties; each stays null until its property is
        /// first read.
        /// </summary>
        private Button buyButton = null;
        private Button registerLaterButton = null;
        private Button registerButton = null;
        private string _buyBtnContent = string.Empty;
        private string _regLaterBtnContent = string.Empty;
        private string _regBtnContent = string.Empty;

        #endregion

        #region Button define to button

        public Button BuyButton
        {
            get
            {
                if (this.buyButton == null)
                {
                    // Buy is created with MessageBoxResult.Cancel, register later with No and
                    // register with OK. Callers must map these three results back to the three
                    // choices.
                    this.buyButton = base.CreateCloseDialogButton(Application.Current.FindResource("btn_buy").ToString(), true, false, MessageBoxResult.Cancel);
                }

                // Margin and padding are reset on every read, not only at creation. As local
                // values they also take precedence over any setters in the style applied by
                // SetButtonStyle.
                this.buyButton.Margin = new Thickness(0, 0, 0, 0);

                this.buyButton.Padding = new Thickness(0, 0, 0, 0);

                return this.buyButton;
            }
        }

        /// <summary>
        /// 创建自定义按钮属性
        /// </summary>
        public Button RegisterLaterButton
        {
            get
            {
                if (this.registerLaterButton == null)
                {
                    this.registerLaterButton = base.CreateCloseDialogButton(Application.Current.FindResource("btn_register_later").ToString(), true, false, MessageBoxResult.No);
                }
                // The 30 by 113 size, 2-pixel border and margin of 50 on the left and 19 on the
                // right are reapplied on each read. As local values they win over the style's
                // setters.
                this.registerLaterButton.Height = 30;
                this.registerLaterButton.Width = 113;
                this.registerLaterButton.BorderThickness = new Thickness(2);
                this.registerLaterButton.Margin = new Thickness(50, 0, 19, 0);
                this.registerLaterButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                return this.registerLaterButton;
            }
        }

        public Button RegisterButton
        {
            get
            {
                if (this.registerButton == null)
                {
                    // Gets the same 30 by 113 size as register later, but with zero margin,
                    // reapplied on each read.
                    this.registerButton = base.CreateCloseDialogButton(Application.Current.FindResource("btn_register").ToString(), true, false, MessageBoxResult.OK);
                }
                this.registerButton.Height = 30;
                this.registerButton.Width = 113;
                this.registerButton.Margin = new Thickness(0, 0, 0, 0);
                registerButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                return this.registerButton;
            }
        }

        #endregion

        #region MessageBox

        /// <summary>
        /// Yields the three buttons in fixed order (buy, register later, register), regardless of
        /// the button argument. Each property is read only when Buttons enumerates the sequence, so
        /// that read reapplies its layout values.
        /// </summary>
        protected static IEnumerable<Button> GetButtons(RegPreviewMessageDialog owner, MessageBoxButton button)
        {
            yield return owner.BuyButton;
            yield return owner.RegisterLaterButton;
            yield return owner.RegisterButton;
        }

        protected override void SetIcon(MessageBoxImage image)
        {
            ImageData = new Image();
            // A new Image replaces ImageData on each call. The shared icon resources follow the
            // same enum mapping as the single-button dialog, and values outside these cases leave
            // Source unset.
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
                // Only CustomButtons assigns styles, and register later and register reuse the
                // BuyContactMessageDialog style keys. A missing key yields a null style. Reading
                // the properties here creates the cached buttons that GetButtons later yields.
                case MessageBoxButton.CustomButtons:
                    this.BuyButton.Style = Application.Current.TryFindResource("RegPreMessageDialog_buyButtonStyle") as Style;
                    this.RegisterLaterButton.Style = Application.Current.TryFindResource("BuyContactMessageDialog_contactButtonStyle") as Style;
                    this.RegisterButton.Style = Application.Current.TryFindResource("BuyContactMessageDialog_buyButtonStyle") as Style;
                    break;
                default:
                    break;
            }
        }

        protected void SetButtonContent(string buyBtnContent, string regLaterBtnContent, string regBtnContent)
        {
            this._buyBtnContent = buyBtnContent;
            this._regLaterBtnContent = regLaterBtnContent;
            this._regBtnContent = regBtnContent;
        }

        #region Shows

        /// <summary>
        /// The icon is always Asterisk and the button set is always CustomButtons, whatever
        /// captions are passed.
        /// </summary>
        public static MessageBoxResult ShowMessage(string text, string title, string first_buyBtn, string second_regLaterBtn, string third_regBtn)
        {
            var dialog = new RegPreviewMessageDialog()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap }
            };
            {
                // Only the exact culture name ar-AE switches the dialog to right-to-left.
                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dialog.FlowDirection = FlowDirection.RightToLeft;
                }

                dialog.SizeToContent = SizeToContent.Height;
                dialog.SetButtonContent(first_buyBtn, second_regLaterBtn, third_regBtn);
                dialog.SetIcon(MessageBoxImage.Asterisk);
                dialog.SetButtonStyle(MessageBoxButton.CustomButtons);
                dialog.Buttons = GetButtons(dialog, MessageBoxButton.CustomButtons);
                dialog.ShowDialog();
                // Read after ShowDialog returns, so it reflects which button, if any, closed the
                // dialog.
                return dialog.MessageBoxResult;
            }
        }

        /// <summary>
        /// Same flow as the overload above, but it also hands the dialog out through dlg. That
        /// reference still points to the closed dialog after return, so the caller can inspect it.
        /// </summary>
        public static MessageBoxResult ShowMessage(string text, string title, string first_buyBtn, string second_regLaterBtn, string third_regBtn, out RegPreviewMessageDialog dlg)
        {
            dlg = new RegPreviewMessageDialog()
            {
                Title = title,
                Content = new BBCodeBlock() { BBCode = text, TextWrapping = System.Windows.TextWrapping.Wrap }
            };
            {

                if (IoC.Get<ILanguageService>().GetString("CultureName") == "ar-AE")
                {
                    dlg.FlowDirection = FlowDirection.RightToLeft;
                }

                dlg.SizeToContent = SizeToContent.Height;
                dlg.SetButtonContent(first_buyBtn, second_regLaterBtn, third_regBtn);
                dlg.SetIcon(MessageBoxImage.Asterisk);
                dlg.SetButtonStyle(MessageBoxButton.CustomButtons);
                dlg.Buttons = GetButtons(dlg, MessageBoxButton.CustomButtons);
                dlg.ShowDialog();
                return dlg.MessageBoxResult;
            }
        }

        #endregion
    }
}
