using ReibootForAndroid.Manager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TS.UI.Controls;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// How to take the phone out of download mode by hand. It closes itself with m_bDetectOK set once
    /// no phone is left in download mode.
    /// </summary>
    public partial class ExitDownloadModeDialog : ModernWindow
    {
        public bool m_bDetectOK;
        private readonly DispatcherTimer m_timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        public ExitDownloadModeDialog()
        {
            InitializeComponent();
            m_timer.Tick += (sender, e) =>
            {
                if (RepairManager.GetInstance().GetDownloadingModeCount() == 0)
                {
                    m_bDetectOK = true;
                    Close();
                }
            };
            Closed += (sender, e) => m_timer.Stop();
        }

        /// <summary>
        /// Mode 1: shown after the program could not take the phone out of download mode itself.
        /// </summary>
        public void SetSpecialMode(int mode)
        {
            if (mode == 1)
            {
                textGuide.SetResourceReference(TextBlock.TextProperty, "guide_exit_download_failed");
            }
        }

        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            m_timer.Start();
        }
    }
}
