// Stand-in for the vendor's binding base (TS.MvvmLight.BindBase): INotifyPropertyChanged with
// RaisePropertyChanged.
using System.ComponentModel;

namespace TS.MvvmLight
{
    public class BindBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
