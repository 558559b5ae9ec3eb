using ReibootForAndroid.ViewModel;

namespace ReibootForAndroid.Controls
{
    /// <summary>
    /// The view-model locator as a binding source for XAML ({x:Static ViewModelLocatorSource.Instance}).
    /// </summary>
    public static class ViewModelLocatorSource
    {
        public static ViewModelLocator Instance
        {
            get { return ViewModelLocator.GetInstance(); }
        }
    }
}
