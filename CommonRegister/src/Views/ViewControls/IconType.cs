/*
 * Picks the toast colour: Success is green, any other value red.
 */
namespace CommonRegister.Views.ViewControls
{
    public enum IconType
    {
        Success,
        Failed
    }
}
