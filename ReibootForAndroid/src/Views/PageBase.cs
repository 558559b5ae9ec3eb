/*
 * Base for the navigable pages. It holds the flags and host frame that the page views set in their
 * constructors, and offers virtual lifecycle hooks that do nothing by default. It also raises
 * property-change notifications and sends back navigation to the frame on the UI thread.
 */
using System;
using System.Windows.Controls;
using TS.UI.Controls;

namespace ReibootForAndroid.Views
{
    public class PageBase : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool CanLoaded { get; set; }
        public ModernFrame Frame { get; set; }
        public bool ShowStatus { get; set; }
        public object RightNavigateContent { get; set; }

        public bool CanNavigate { get; set; }
        public bool CanBrowseBack { get; set; }
        public string BackParam { get; set; }
        public bool CanEnable { get; set; }

        public string strBackTextID { get; set; }

        /// <summary>
        /// With these defaults a page can load, navigate, browse back and be enabled, shows no
        /// status and has no back target; derived views change them after InitializeComponent.
        /// </summary>
        public PageBase()
        {
            CanLoaded = true;
            ShowStatus = false;
            CanNavigate = true;
            BackParam = null;
            CanBrowseBack = true;
            CanEnable = true;
            strBackTextID = null;
        }

        public virtual void Init()
        {
        }
        /// <summary>
        /// Returns true unless overridden, so a page never blocks closing by default.
        /// </summary>
        public virtual bool TryClose()
        {
            return true;
        }

        public virtual void Dispose()
        {
        }

        protected void OnNotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// An empty or omitted target falls back to BackParam, which may be null. The command is
        /// aimed at Frame, so Frame must be set for it to reach the host.
        /// </summary>
        public virtual void BrowseBack(string target = "")
        {
            TS.UI.Presentations.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (string.IsNullOrEmpty(target))
                {
                    System.Windows.Input.NavigationCommands.BrowseBack.Execute(BackParam, Frame);
                }
                else
                {
                    System.Windows.Input.NavigationCommands.BrowseBack.Execute(target, Frame);
                }
            });
        }
    }
}
