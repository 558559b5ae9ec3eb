/*
 * Holds bindable state for a cache-cleaning screen: a progress value and three flags. Each setter
 * stores the value and raises a change notification under the property's own name. The class is
 * exported through MEF under its own type.
 */
using System.ComponentModel.Composition;
using ReibootForAndroid.Views;

namespace ReibootForAndroid.ViewModel
{
    [Export(typeof(CleanCacheViewModel))]
    public class CleanCacheViewModel : ViewModelBase
    {
        PageBase page;

        /// <summary>
        /// No range is enforced, so whatever is assigned goes straight to the bindings.
        /// </summary>
        double cleanPbValue;
        public double CleanPbValue
        {
            get
            {
                return cleanPbValue;
            }
            set
            {
                cleanPbValue = value;
                OnNotifyPropertyChanged("CleanPbValue");
            }
        }

        /// <summary>
        /// StopEnable starts true, while RebootOnly and AlreadyFastboot start false.
        /// </summary>
        bool stopEnable = true;
        public bool StopEnable
        {
            get
            {
                return stopEnable;
            }
            set
            {
                stopEnable = value;
                OnNotifyPropertyChanged("StopEnable");
            }
        }

        bool rebootOnly = false;
        public bool RebootOnly
        {
            get
            {
                return rebootOnly;
            }
            set
            {
                rebootOnly = value;
                OnNotifyPropertyChanged("RebootOnly");
            }
        }

        bool alreadyFastboot = false;
        public bool AlreadyFastboot
        {
            get
            {
                return alreadyFastboot;
            }
            set
            {
                alreadyFastboot = value;
                OnNotifyPropertyChanged("AlreadyFastboot");
            }
        }

        public CleanCacheViewModel()
        {
        }
    }
}
