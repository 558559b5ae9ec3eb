using ReibootForAndroid.Database;
using System.Collections.Generic;

namespace ReibootForAndroid.ViewModel
{
    /// <summary>
    /// The device picker of the repair: each Set method takes the row chosen at one level and
    /// loads the choices of the next (manufacturer, device name, model, country, carrier).
    /// </summary>
    public class RepairSelectedViewModel : ViewModelBase
    {
        private readonly IDBAccessor dbAccessor = new DBAccessor();
        private string deviceIMEI;

        public List<DeviceInfoDB> InitListInfo { get; private set; }

        public List<DeviceInfoDB> ManuInfo { get; private set; }

        public List<DeviceInfoDB> ModelInfo { get; private set; }

        public List<DeviceInfoDB> ContryInfo { get; private set; }

        public List<DeviceInfoDB> CarrierInfo { get; private set; }

        /// <summary>
        /// The row of the chosen carrier, which names the whole choice.
        /// </summary>
        public DeviceInfoDB DeviceInfo { get; set; }

        public string DeviceIMEI
        {
            get { return deviceIMEI; }
            set
            {
                deviceIMEI = value;
                OnNotifyPropertyChanged("DeviceIMEI");
            }
        }

        public void InitInfoList()
        {
            List<DeviceInfoDB> infos = new List<DeviceInfoDB>();
            dbAccessor.LoadDeviceInfo(ref infos);
            InitListInfo = infos;
        }

        public void SetManuInfo(DeviceInfoDB info)
        {
            List<DeviceInfoDB> infos;
            dbAccessor.LoadDeviceNameInfo(info, out infos);
            ManuInfo = infos;
        }

        public void SetModelInfo(DeviceInfoDB info)
        {
            List<DeviceInfoDB> infos;
            dbAccessor.LoadModelInfo(info, out infos);
            ModelInfo = infos;
        }

        public void SetCountryInfo(DeviceInfoDB info)
        {
            List<DeviceInfoDB> infos;
            dbAccessor.LoadCountryInfo(info, out infos);
            ContryInfo = infos;
        }

        public void SetCarrierInfo(DeviceInfoDB info)
        {
            List<DeviceInfoDB> infos;
            dbAccessor.LoadCarrierInfo(info, out infos);
            CarrierInfo = infos;
        }
    }
}
