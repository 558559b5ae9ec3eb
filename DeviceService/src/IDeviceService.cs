/*
 * Contract DeviceServiceFactory casts to: init result, connect call, mode and install-progress
 * events.
 */
namespace DeviceService
{
    public interface IDeviceService
    {
        int GetInitResult();

        int ConnectDevice();

        event DeviceModeChangedEventHander DeviceModeChangedEvent;

        event InstallApkProgressChangeEventHandle InstallApkProgressChangeEvent;
    }
}
