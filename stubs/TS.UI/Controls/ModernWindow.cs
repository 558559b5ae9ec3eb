// Stand-in for the vendor UI library's window base (TS.UI.Controls.ModernWindow): a plain WPF window
// that the program's dialogs derive from.
using System.Windows;

namespace TS.UI.Controls
{
    public class ModernWindow : Window
    {
    }
}
