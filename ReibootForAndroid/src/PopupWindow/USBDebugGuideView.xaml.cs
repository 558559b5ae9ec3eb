using DeviceService;
using ReibootForAndroid.Manager;
using System;
using System.Windows;
using System.Windows.Threading;
using TS.UI.Controls;

namespace ReibootForAndroid.PopupWindow
{
    /// <summary>
    /// How to turn on USB debugging on a phone of the given brand. It closes itself with
    /// m_bDetectOK set once adb sees the phone (normal, or waiting for the user to allow it).
    /// </summary>
    public partial class USBDebugGuideView : ModernWindow
    {
        public bool m_bDetectOK;
        private readonly DispatcherTimer m_timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(500) };

        public USBDebugGuideView(string manufacturer)
        {
            InitializeComponent();
            textBrand.Text = manufacturer;
            m_timer.Tick += (sender, e) =>
            {
                DeviceState state = DeviceManager.GetInstance().CurrentDevice.State;
                if (state == DeviceState.Normal || state == DeviceState.NoAuthorised)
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
