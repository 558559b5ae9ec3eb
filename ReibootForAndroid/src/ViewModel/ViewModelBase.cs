using System.ComponentModel;
using TS.UI.Controls;

namespace ReibootForAndroid.ViewModel
{
    /// <summary>
    /// Base of the view models: change notification, the frame to navigate in, and the hooks for a
    /// page that is shown or left.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public ModernFrame Frame { get; set; }

        protected void OnNotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public virtual void OnActive()
        {
        }

        public virtual void OnDeactive()
        {
        }
    }
}
