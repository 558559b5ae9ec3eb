/*
 * A Button that counts down in whole seconds. SetWaitTime disables it and shows the count as "Ns".
 * A one-second System.Timers.Timer lowers the count, and at zero the button is enabled again with
 * its saved caption. The timer fires off the UI thread, so every change of state goes through
 * ViewHelper.UIThreadBeginInvoke. The caption is the first non-blank content the button receives,
 * kept in _contentstr until ResetContent clears it.
 */
using System.Text;
using System.Timers;
using System.Windows.Controls;
using CommonRegister.HelpersInternal;
using System.Windows.Threading;

namespace CommonRegister.Views.ViewControls
{
    public class TimeButton : Button
    {
        private string _contentstr = string.Empty;
        private long remainingSeconds = 0;

        private Timer _timer = new Timer();
        public TimeButton()
        {
            _timer.Elapsed += Timer_Elapsed;
            _timer.Interval = 1000;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Worked example: SetWaitTime(3) shows "3s", and the following ticks pass 2, 1, then
            // 0, which stops the timer and restores the caption.
            remainingSeconds--;
            SetWaitTime(remainingSeconds);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // Only the first non-blank content is kept, so the countdown text written into Content
            // never replaces the caption.
            if (string.IsNullOrWhiteSpace(_contentstr))
            {
                _contentstr = newContent.ToString();
            }
        }

        public void ResetContent(string content)
        {
            // Cleared first so that the content set on the next line becomes the new caption.
            _contentstr = string.Empty;
            Content = content;
        }

        public void SetWaitTime(long seconds)
        {
            ViewHelper.UIThreadBeginInvoke(() =>
            {
                // A negative value stops the countdown and leaves the button disabled, showing its
                // caption.
                if (seconds < 0)
                {
                    _timer.Stop();
                    IsEnabled = false;
                    Content = _contentstr;
                    return;
                }

                if (seconds == 0)
                {
                    _timer.Stop();
                    IsEnabled = true;
                    Content = _contentstr;
                    return;
                }

                // The timer starts only once. A later call while it runs just replaces the count.
                if (!_timer.Enabled)
                {
                    IsEnabled = false;
                    _timer.Start();
                }

                remainingSeconds = seconds;
                Content = ConvertTimeString(remainingSeconds);
            },DispatcherPriority.Normal);
        }

        private string ConvertTimeString(long seconds)
        {
            return $"{seconds}s";
        }

        /// <summary>
        /// No zero padding is used, and the closing parenthesis is full-width. Example: 3725 gives
        /// hour 1, mod 125, min 2, second 5, so "(1:2:5）". 59 gives "(59）".
        /// </summary>
        private string ConvertTimeStringWithHours(long seconds)
        {
            StringBuilder builder = new StringBuilder();

            var hour = seconds / 3600;
            if (hour > 0)
            {
                builder.Append(string.Format("{0}:",hour));
            }

            var mod = (int)(seconds % 3600);
            var min = mod / 60;
            if (min > 0 || hour > 0)
            {
                builder.Append(string.Format("{0}:", min));
            }

            int second = mod % 60;
            builder.Append(second);

            return ($"({builder}）");
        }
    }
}
