/*
 * Tracks one current device and tells subscribers when it arrives and leaves. A DeviceContent
 * bundles an integer handle, a DeviceInfoWapper property bag and a DEVICE_STATE. DeviceService
 * keeps the content most recently passed to Connected. It exposes that content's handle, state,
 * name and product type through null-guarded getters that fall back to -1, STATE_NONE or null.
 * Connected stores the content before raising its event and Disconnected clears it before raising,
 * so handlers already see the new state as current.
 */
using System;
using System.Collections.Generic;

namespace DeviceService
{
    /// <summary>
    /// Mutable bag of device identity strings and capacity figures. Every property wraps its field
    /// with no validation, so unset strings stay null and unset numbers stay 0.
    /// </summary>
    public class DeviceInfoWapper
    {
        private string deviceName;
        private string deviceClass;
        private string productType;
        private string productVersion;
        private string serialNumber;
        private string uniqueDeviceID;
        private string modelNumber;
        private string buildVersion;
        private string hardwareModel;
        private string borderColor;
        private string deviceColor;
        private string regionInfo;
        private string cpuArchitecture;
        private string wifiAddress;
        private string bluetoothAddress;
        private string firmwareVersion;
        private string activationState;
        private string basebandVersion;
        private string uniqueChipID;
        private string phoneNumber;
        private string timeZone;
        /// <summary>
        /// Stored as long so counts above int's 2,147,483,647 limit fit; this class sets no unit
        /// for them.
        /// </summary>
        private long totalDiskCapacity;
        private long totalDataCapacity;
        private long totalDataAvailable;
        private long totalSystemAvailable;
        private long totalSystemCapacity;
        private long batteryCurrentCapacity;
        private long fullChargeCapacity;

        public string DeviceName { get => deviceName; set => deviceName = value; }
        public string DeviceClass { get => deviceClass; set => deviceClass = value; }
        public string ProductType { get => productType; set => productType = value; }
        public string ProductVersion { get => productVersion; set => productVersion = value; }
        public string SerialNumber { get => serialNumber; set => serialNumber = value; }
        public string UniqueDeviceID { get => uniqueDeviceID; set => uniqueDeviceID = value; }
        public string ModelNumber { get => modelNumber; set => modelNumber = value; }
        public string BuildVersion { get => buildVersion; set => buildVersion = value; }
        public string HardwareModel { get => hardwareModel; set => hardwareModel = value; }
        public string BorderColor { get => borderColor; set => borderColor = value; }
        public string DeviceColor { get => deviceColor; set => deviceColor = value; }
        public string RegionInfo { get => regionInfo; set => regionInfo = value; }
        public string CPUArchitecture { get => cpuArchitecture; set => cpuArchitecture = value; }
        public string WiFiAddress { get => wifiAddress; set => wifiAddress = value; }
        public string BluetoothAddress { get => bluetoothAddress; set => bluetoothAddress = value; }
        public string FirmwareVersion { get => firmwareVersion; set => firmwareVersion = value; }
        public string ActivationState { get => activationState; set => activationState = value; }
        public string BasebandVersion { get => basebandVersion; set => basebandVersion = value; }
        public string UniqueChipID { get => uniqueChipID; set => uniqueChipID = value; }
        public string PhoneNumber { get => phoneNumber; set => phoneNumber = value; }
        public string TimeZone { get => timeZone; set => timeZone = value; }
        public long TotalDiskCapacity { get => totalDiskCapacity; set => totalDiskCapacity = value; }
        public long TotalDataCapacity { get => totalDataCapacity; set => totalDataCapacity = value; }
        public long TotalDataAvailable { get => totalDataAvailable; set => totalDataAvailable = value; }
        public long TotalSystemAvailable { get => totalSystemAvailable; set => totalSystemAvailable = value; }
        public long TotalSystemCapacity { get => totalSystemCapacity; set => totalSystemCapacity = value; }
        public long BatteryCurrentCapacity { get => batteryCurrentCapacity; set => batteryCurrentCapacity = value; }
        public long FullChargeCapacity { get => fullChargeCapacity; set => fullChargeCapacity = value; }
    }


    /// <summary>
    /// The unit handed to the connect, change and disconnect handlers; CurrentDeviceHandle and
    /// CurrentDeviceState read its DeviceHandle and State.
    /// </summary>
    public class DeviceContent : IDeviceModelChangeMessage
    {
        public int DeviceHandle { get; set; }
        public DeviceInfoWapper Info { get; set; }
        public DEVICE_STATE State { get; set; }
    }

    public class DeviceModeChangedArgs : EventArgs
    {
        public DEVICE_STATE State { get; set; }
        public DeviceInfoWapper Info { get; set; }
    }

    /// <summary>
    /// Values are set explicitly and are not contiguous, so an integer cast must match these exact
    /// numbers. STATE_NONE (-1) is what DeviceService reports when no device is current.
    /// </summary>
    public enum DEVICE_STATE
    {
        STATE_NONE = -1,
        STATE_NORMAL = 1,
        STATE_DISCONNECT = 2,
        STATE_DFU = 3,
        STATE_NOT_DFU = 4,
        STATE_RECOVERY = 5,
        STATE_NOT_RECOVERY = 6,
        STATE_TRUST = 44,
        STATE_NOT_TRUST = 55,
        STATE_NOT_UNLOCK = 88,
    }


    public delegate void DeviceConnectedEventHandler(DeviceContent args);

    public delegate void DeviceChangedEventHandler(DeviceContent args);
    public delegate void DeviceDisconnectedEventHandler(DeviceContent args);
    public delegate void DeviceModeChangeEventHandle(object sender, DeviceModeChangedArgs args);
    /// <summary>
    /// Contract for a single current-device tracker: Connected and Disconnected drive the events,
    /// and the Current properties read whatever content is stored.
    /// </summary>
    public interface IDeviceService
    {

        event DeviceConnectedEventHandler DeviceConnectedEvent;
        event DeviceChangedEventHandler DeviceChangedEvent;
        event DeviceDisconnectedEventHandler DeviceDisconnectedEvent;

        int CurrentDeviceHandle { get; }
        DEVICE_STATE CurrentDeviceState { get; }
        string CurrentDeviceName { get; }
        string CurrentDeviceType { get; }
        DeviceContent CurrentDeviceContent { get; }
        void Connected(DeviceContent info);

        void Disconnected();
    }

    /// <summary>
    /// Recovery commands addressed by device handle; the int result's meaning is left to the
    /// implementation.
    /// </summary>
    public interface IDeviceToolManager
    {
        int EnterRecovery(int deviceHandle);
        int QuitRecovery(int deviceHandle);
    }

    public class DeviceService : IDeviceService
    {
        /// <summary>
        /// Null before the first Connected and after Disconnected; every Current getter tests it
        /// before reading.
        /// </summary>
        private DeviceContent currentDeviceContent;
        private Dictionary<int, DeviceContent> deviceDic = new Dictionary<int, DeviceContent>();

        /// <summary>
        /// Returns -1 when no content is stored, for example right after Disconnected.
        /// </summary>
        public int CurrentDeviceHandle
        {
            get
            {
                if (CurrentDeviceContent != null)
                {
                    return CurrentDeviceContent.DeviceHandle;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gives STATE_NONE with no current device, which differs from STATE_DISCONNECT (2); that
        /// value appears only if a caller sets it on the content.
        /// </summary>
        public DEVICE_STATE CurrentDeviceState
        {
            get
            {
                if (CurrentDeviceContent != null)
                {
                    return CurrentDeviceContent.State;
                }
                return DEVICE_STATE.STATE_NONE;
            }
        }

        public string CurrentDeviceName
        {
            get
            {
                // Returns null if either the content or its Info is missing, so a device connected
                // without Info yields null rather than throwing.
                if (CurrentDeviceContent == null || CurrentDeviceContent.Info == null)
                {
                    return null;
                }

                return CurrentDeviceContent.Info.DeviceName;
            }
        }

        /// <summary>
        /// Reports ProductType, not DeviceClass, as the type, with the same null fallback as
        /// CurrentDeviceName.
        /// </summary>
        public string CurrentDeviceType
        {
            get
            {
                if (CurrentDeviceContent == null || CurrentDeviceContent.Info == null)
                {
                    return null;
                }

                return CurrentDeviceContent.Info.ProductType;
            }
        }

        public DeviceContent CurrentDeviceContent { get => currentDeviceContent; }

        public event DeviceConnectedEventHandler DeviceConnectedEvent;
        public event DeviceChangedEventHandler DeviceChangedEvent;
        public event DeviceDisconnectedEventHandler DeviceDisconnectedEvent;

        /// <summary>
        /// Replaces any previous content without raising a disconnect for it. A null argument
        /// clears the current device and still raises the connected event with null.
        /// </summary>
        public void Connected(DeviceContent deviceContent)
        {
            currentDeviceContent = deviceContent;
            RaiseConnectEvent(deviceContent);
        }

        private void RaiseConnectEvent(DeviceContent info)
        {
            // Skips raising when nobody has subscribed, because invoking a null delegate throws
            // NullReferenceException.
            if (DeviceConnectedEvent != null)
            {
                DeviceConnectedEvent(info);
            }
        }

        /// <summary>
        /// Nothing calls it, so DeviceChangedEvent is never raised.
        /// </summary>
        private void RaiseChangedEvent(DeviceContent info)
        {
            if (DeviceChangedEvent != null)
            {
                DeviceChangedEvent(info);
            }
        }

        /// <summary>
        /// Captures the content before clearing it, so handlers receive the departed device while
        /// CurrentDeviceContent is already null. With nothing connected, the event still fires with
        /// a null argument.
        /// </summary>
        public void Disconnected()
        {
            var departedContent = CurrentDeviceContent;
            currentDeviceContent = null;

            RaiseDisconnectedEvent(departedContent);
        }

        private void RaiseDisconnectedEvent(DeviceContent info)
        {
            if (DeviceDisconnectedEvent != null)
            {
                DeviceDisconnectedEvent(info);
            }
        }
    }
}
