using System.Collections.Generic;

namespace ReibootForAndroid.Database
{
    /// <summary>
    /// The device catalogue, narrowed one choice at a time: manufacturers, device names, models,
    /// countries, carriers.
    /// </summary>
    public interface IDBAccessor
    {
        int LoadDeviceInfo(ref List<DeviceInfoDB> infos);

        void LoadDeviceNameInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> NameInfoList);

        void LoadModelInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> ModelInfoList);

        void LoadCountryInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> CountryInfoList);

        void LoadCarrierInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> CarrierInfoList);

        int GetDBVersion();
    }
}
