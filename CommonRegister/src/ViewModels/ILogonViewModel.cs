/*
 * Contract for a view model that exposes IsRegisted and can start AutoLogon.
 */
namespace CommonRegister.ViewModels
{
    interface ILogonViewModel
    {
        bool IsRegisted { get; }

        void AutoLogon();
    }
}
