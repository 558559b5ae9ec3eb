/*
 * Plain record describing one device: an integer InfoID plus manufacturer, model, device_name,
 * os_version, contry, carrier and csc strings, with no logic of its own.
 */
namespace ReibootForAndroid.Database
{
    public class DeviceInfoDB
    {
        public int InfoID { get; set; }
        public string manufacturer { get; set; }
        public string model { get; set; }
        public string device_name { get; set; }
        public string os_version { get; set; }
        public string contry { get; set; }
        public string carrier { get; set; }
        public string csc { get; set; }
    }
}
