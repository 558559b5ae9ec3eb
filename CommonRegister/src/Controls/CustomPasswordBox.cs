using System.Windows;
using System.Windows.Controls;

namespace CommonRegister.Controls
{
    /// <summary>
    /// A password box drawn with the border of this control; PasswordChanged tells of each edit.
    /// </summary>
    public class CustomPasswordBox : UserControl
    {
        private readonly PasswordBox _box = new PasswordBox { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };

        public event RoutedEventHandler PasswordChanged;

        public CustomPasswordBox()
        {
            BorderThickness = new Thickness(1);
            Content = _box;
            _box.PasswordChanged += (sender, e) => PasswordChanged?.Invoke(this, e);
        }

        public string Password
        {
            get { return _box.Password; }
        }
    }
}
