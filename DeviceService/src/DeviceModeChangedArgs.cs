/*
 * Event arguments holding a mode and device handle as boxed values, defaulting to handle 0 and
 * mode -1, which Enum.ToObject in OnDeviceModeChanged turns into DeviceState NONE.
 */
using System;

namespace DeviceService
{
    public delegate void DeviceModeChangedEventHander(object sender, DeviceModeChangedEventArg arg);

    public class DeviceModeChangedArgs : EventArgs
    {
        public DeviceModeChangedArgs()
        {
            deviceHandle = 0;
            mode = -1;
        }
        public ValueType mode;

        public ValueType Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        public ValueType deviceHandle;

        public ValueType DeviceHandle
        {
            get { return deviceHandle; }
            set { deviceHandle = value; }
        }
    }
}
