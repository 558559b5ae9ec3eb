namespace DeviceService
{
    /// <summary>
    /// The attached phone's details as GetDeviceInfo reads them from the native base info; for a
    /// phone with USB debugging off only Manufacture is set, from its USB vendor id. The details
    /// are never null: they start empty.
    /// </summary>
    public class DeviceInfoWrapper
    {
        public string Manufacture { get; set; } = "";

        public string ProductModel { get; set; } = "";

        /// <summary>
        /// Android version text, e.g. "7.1.2".
        /// </summary>
        public string SysVersion { get; set; } = "";

        public string SerialNumber { get; set; } = "";
    }
}
