using TS.UI.Controls;

namespace ReibootForAndroid.Dialog
{
    /// <summary>
    /// Tells that the program's files were modified; the program ends after it.
    /// </summary>
    public partial class AntiCrackDialog : ModernWindow
    {
        public AntiCrackDialog()
        {
            InitializeComponent();
        }
    }
}
