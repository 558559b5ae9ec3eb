/*
 * Backs a download guide page whose one command sets AutoFunction to 1 and then sends a
 * page-navigation command for the main functions view against the view model's Frame. OnActive and
 * OnDeactive only call the base class.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using ReibootForAndroid.Views;
using TS.UI.Presentations;
using log4net;

namespace ReibootForAndroid.ViewModel
{
    [Export(typeof(DownloadGuideViewModel))]
    public class DownloadGuideViewModel : ViewModelBase
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(DownloadGuideViewModel).Name);
        private PageBase page;
        private int autoFunction;

        public int AutoFunction
        {
            get
            {
                return autoFunction;
            }
            set
            {
                autoFunction = value;
                OnNotifyPropertyChanged("AutoFunction");
            }
        }

        public override void OnActive()
        {
            base.OnActive();
        }

        public override void OnDeactive()
        {
            base.OnDeactive();
        }

        public RelayCommand EnterDownloadGuideCommand
        {
            get
            {
                // A new command is built on every read of this property, and its parameter is
                // ignored.
                return new RelayCommand((p) =>
                {
                    linkExitDownload_Click();
                });
            }
        }

        private void linkExitDownload_Click()
        {
            // This is set before navigation, so its change notification has already fired by the
            // time the main functions page is requested.
            AutoFunction = 1;
            NavigationCommands.GoToPage.Execute("/ReibootForAndroid;component/Views/MainFunctionView/MainFunctions.xaml", Frame);
        }
    }
}
