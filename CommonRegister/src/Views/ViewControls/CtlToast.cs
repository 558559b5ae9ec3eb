/*
 * Builds its visual tree in code: a centred, rounded Border with white wrapping text, hidden until
 * Show, and a DispatcherTimer that hides it again. It ignores hit testing, so clicks reach the
 * form beneath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CommonRegister.Views.ViewControls
{
    /// <summary>
    /// A message shown over the form for two seconds, green for success and red for failure.
    /// </summary>
    public class CtlToast : UserControl
    {
        private readonly TextBlock _text = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(12, 6, 12, 6), TextWrapping = TextWrapping.Wrap };
        private readonly Border _border;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };

        public CtlToast()
        {
            _border = new Border
            {
                Child = _text,
                CornerRadius = new CornerRadius(4),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Visibility = Visibility.Collapsed
            };
            Content = _border;
            IsHitTestVisible = false;
            _timer.Tick += (sender, e) =>
            {
                // Stopping in the tick keeps the timer from firing every two seconds after the
                // toast is hidden.
                _timer.Stop();
                _border.Visibility = Visibility.Collapsed;
            };
        }

        public void Show(IconType type, string message)
        {
            // Any value other than Success gets the red background.
            _border.Background = type == IconType.Success ? Brushes.SeaGreen : Brushes.IndianRed;
            _text.Text = message;
            _border.Visibility = Visibility.Visible;
            // Stop then Start restarts the countdown, so a message shown within two seconds of the
            // last one still stays its full two seconds.
            _timer.Stop();
            _timer.Start();
        }
    }
}
