using DeviceService;
using ReibootForAndroid.Manager;
using System;
using System.Windows;
using System.Windows.Threading;
using TS.UI.Controls;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Asks to allow USB debugging on the phone. It closes itself with m_bDetectOK set once the phone
    /// is in the normal state.
    /// </summary>
    public partial class AuthorizeDialog : ModernWindow
    {
        public bool m_bDetectOK;
        private readonly DispatcherTimer m_timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        public AuthorizeDialog()
        {
            InitializeComponent();
            m_timer.Tick += (sender, e) =>
            {
                if (DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Normal)
                {
                    m_bDetectOK = true;
                    Close();
                }
            };
            Closed += (sender, e) => m_timer.Stop();
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_timer.Start();
        }
    }
}
