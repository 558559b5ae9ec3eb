using DeviceService;
using System;

namespace ReibootForAndroid.Manager
{
    public delegate void DeviceChangeEventHandler(object sender, DeviceModeEventArg e);

    /// <summary>
    /// The phone as the program last saw it. State is NO_CONNECT until a phone is seen; Info keeps
    /// the last phone's details; ECID is its serial number, the id the account counts devices by.
    /// </summary>
    public class AndroidDevice
    {
        public DeviceState State { get; internal set; }

        public DeviceInfoWrapper Info { get; internal set; }

        public string ECID { get; internal set; }
    }

    public class DeviceModeEventArg : EventArgs
    {
        public DeviceModeEventArg(DeviceState state, DeviceInfoWrapper info)
        {
            State = state;
            Info = info;
        }

        public DeviceState State { get; private set; }

        public DeviceInfoWrapper Info { get; private set; }
    }

    /// <summary>
    /// Follows the Android device service: created on first use, it connects the service and keeps
    /// CurrentDevice in step with every mode the service reports, then raises
    /// DeviceModePropertyChanged on the reporting thread.
    /// </summary>
    public class DeviceManager
    {
        private static readonly object m_lock = new object();
        private static DeviceManager m_instance;

        private DeviceServiceAndroid m_service;
        private readonly AndroidDevice m_currentDevice = new AndroidDevice() { State = DeviceState.NO_CONNECT };

        private DeviceChangeEventHandler m_deviceModePropertyChanged;

        /// <summary>
        /// The service reports only changes, so a page that starts listening is told the current
        /// state at once.
        /// </summary>
        public event DeviceChangeEventHandler DeviceModePropertyChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_deviceModePropertyChanged += value;
                }
                value(this, new DeviceModeEventArg(m_currentDevice.State, m_currentDevice.Info));
            }
            remove
            {
                lock (m_lock)
                {
                    m_deviceModePropertyChanged -= value;
                }
            }
        }

        public static DeviceManager GetInstance()
        {
            lock (m_lock)
            {
                if (null == m_instance)
                {
                    m_instance = new DeviceManager();
                }
                m_instance.Follow();
                return m_instance;
            }
        }

        public AndroidDevice CurrentDevice
        {
            get { return m_currentDevice; }
        }

        /// <summary>
        /// The service's poll threads report to its singleton, so the manager listens to, and
        /// connects, whichever instance that is.
        /// </summary>
        private void Follow()
        {
            DeviceServiceAndroid service = DeviceServiceAndroid.GetInstance();
            if (service != m_service)
            {
                if (m_service != null)
                {
                    m_service.DeviceModeChangedEvent -= OnDeviceModeChanged;
                }
                m_service = service;
                m_service.DeviceModeChangedEvent += OnDeviceModeChanged;
                m_service.ConnectDevice();
            }
        }

        private void OnDeviceModeChanged(object sender, DeviceModeChangedEventArg e)
        {
            DeviceState state = (DeviceState)e.DeviceMode;
            m_currentDevice.Info = e.DeviceInfo;
            m_currentDevice.ECID = e.DeviceInfo != null ? e.DeviceInfo.SerialNumber : null;
            m_currentDevice.State = state;
            m_deviceModePropertyChanged?.Invoke(this, new DeviceModeEventArg(state, e.DeviceInfo));
        }
    }
}
