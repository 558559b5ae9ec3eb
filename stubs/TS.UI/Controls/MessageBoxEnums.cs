// Stand-in for the vendor UI library's message box enums (TS.UI.Controls.MessageBoxButton and
// MessageBoxResult). The program spells the same member both "Ok" and "OK", so both names are
// given the same value.
namespace TS.UI.Controls
{
    public enum MessageBoxButton
    {
        OK = 0,
        Ok = OK,
        YesNo = 1,
        CustomButtons = 2
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Ok = OK,
        Cancel = 2,
        Yes = 3,
        No = 4
    }
}
