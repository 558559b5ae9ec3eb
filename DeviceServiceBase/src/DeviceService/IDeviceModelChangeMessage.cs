namespace DeviceService
{
    /// <summary>
    /// Marks a message about a device's mode; DeviceContent is one. No member is read through it.
    /// </summary>
    public interface IDeviceModelChangeMessage
    {
    }
}
