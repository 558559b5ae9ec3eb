using TS.MvvmLight;

namespace ReibootForAndroid.Models
{
    /// <summary>
    /// A promotion from the activity API: its image address and, once downloaded, the local file,
    /// which the main window shows.
    /// </summary>
    public class DiscountCode : BindBase
    {
        private string _localImage;

        public string Image { get; set; }

        public string LocalImage
        {
            get { return _localImage; }
            set
            {
                _localImage = value;
                RaisePropertyChanged("LocalImage");
            }
        }
    }

    public class DiscountCodeResult
    {
        public int Status { get; set; }

        public DiscountCode Body { get; set; }
    }
}
