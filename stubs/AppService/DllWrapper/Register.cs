// Stand-in for the vendor's licence-key wrapper (DllWrapper): only the registration result that
// CommonRegister's state-change hook carries to the program.
namespace DllWrapper.Register
{
    public enum RegisterResult
    {
        OK,
        NotRegistered
    }
}
