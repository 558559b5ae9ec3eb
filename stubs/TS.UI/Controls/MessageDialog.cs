// Stand-in for the vendor UI library's message dialog (TS.UI.Controls.MessageDialog): a modal window
// that shows an icon, its content and a row of buttons; each button made by CreateCloseDialogButton
// closes the dialog and leaves its result in MessageBoxResult. The layout is in Themes/Generic.xaml.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace TS.UI.Controls
{
    public class MessageDialog : ModernWindow
    {
        public static readonly DependencyProperty ImageDataProperty =
            DependencyProperty.Register("ImageData", typeof(Image), typeof(MessageDialog));

        public static readonly DependencyProperty ButtonsProperty =
            DependencyProperty.Register("Buttons", typeof(IEnumerable<Button>), typeof(MessageDialog));

        static MessageDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageDialog), new FrameworkPropertyMetadata(typeof(MessageDialog)));
        }

        public Image ImageData
        {
            get { return (Image)GetValue(ImageDataProperty); }
            set { SetValue(ImageDataProperty, value); }
        }

        public IEnumerable<Button> Buttons
        {
            get { return (IEnumerable<Button>)GetValue(ButtonsProperty); }
            set { SetValue(ButtonsProperty, value); }
        }

        public MessageBoxResult MessageBoxResult { get; private set; }

        protected Button CreateCloseDialogButton(string content, bool isDefault, bool isCancel, MessageBoxResult result)
        {
            Button button = new Button() { Content = content, IsDefault = isDefault, IsCancel = isCancel };
            button.Click += (sender, e) =>
            {
                this.MessageBoxResult = result;
                Close();
            };
            return button;
        }

        /// <summary>
        /// Shows no icon; derived dialogs set ImageData for the image they are given.
        /// </summary>
        protected virtual void SetIcon(MessageBoxImage image)
        {
            ImageData = null;
        }

        /// <summary>
        /// Keeps the default button look; derived dialogs style their own buttons.
        /// </summary>
        protected virtual void SetButtonStyle(MessageBoxButton button)
        {
        }
    }
}
