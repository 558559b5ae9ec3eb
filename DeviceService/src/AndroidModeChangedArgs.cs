/*
 * Adds no members; OnDeviceModeChanged casts its argument to this type.
 */
namespace DeviceService
{
    public class AndroidModeChangedArgs : DeviceModeChangedArgs
    {
        public AndroidModeChangedArgs()
        {

        }
    }
}
