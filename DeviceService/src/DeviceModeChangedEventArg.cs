using System;

namespace DeviceService
{
    /// <summary>
    /// Values count up from NONE at -1, so NORMAL is 0 and FASTBOOT is 6; OnDeviceModeChanged casts
    /// these to int, so keep the order.
    /// </summary>
    public enum DeviceState
    {
        //初始化模式
        ENUM_DEVICE_STATE_NONE = -1,
        //正常模式
        ENUM_DEVICE_STATE_NORMAL,

        //手机没有连接
        ENUM_DEVICR_STATE_NO_CONNECT,

        //手机正在连接
        ENUM_DEVICR_STATE_CONNECTING,

        //手机连接失败
        ENUM_DEVICR_STATE_CONNECT_FAIL,

        //手机调试模式没有打开
        ENUM_DEVICR_STATE_DEBUGING_NOT_OPEN,

        //手机没有授权
        ENUM_DEVICR_STATE_UNAUTHORIZED,

        ENUM_DEVICE_STATE_FASTBOOT,

        // The names the program (ReibootForAndroid) uses for the same states.
        Normal = ENUM_DEVICE_STATE_NORMAL,
        ADB = ENUM_DEVICE_STATE_NORMAL,
        DEVICE = ENUM_DEVICE_STATE_NORMAL,
        NO_CONNECT = ENUM_DEVICR_STATE_NO_CONNECT,
        OnlyOneDevice = ENUM_DEVICR_STATE_NO_CONNECT,
        DOWNLOADING = ENUM_DEVICR_STATE_NO_CONNECT,
        UsbDebugOff = ENUM_DEVICR_STATE_DEBUGING_NOT_OPEN,
        NoAuthorised = ENUM_DEVICR_STATE_UNAUTHORIZED,
        Fastboot = ENUM_DEVICE_STATE_FASTBOOT,
        FASTBOOT = ENUM_DEVICE_STATE_FASTBOOT
    };
    public class DeviceModeChangedEventArg
    {
        /// <summary>
        /// Until a caller sets DeviceMode, handlers see NONE.
        /// </summary>
        public DeviceModeChangedEventArg()
        {
            deviceMode = DeviceState.ENUM_DEVICE_STATE_NONE;
        }
        /// <summary>
        /// Typed as Enum, so a handler must cast it back to DeviceState before comparing.
        /// </summary>
        private Enum deviceMode;
        public Enum DeviceMode
        {
            get { return deviceMode; }
            set { deviceMode = value; }
        }
        private DeviceInfoWrapper deviceInfo;

        public DeviceInfoWrapper DeviceInfo
        {
            get { return deviceInfo; }
            set { deviceInfo = value; }
        }
    }
}
