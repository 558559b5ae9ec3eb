namespace CommonRegister.Models
{
    /// <summary>
    /// The credentials stored in the registry for AutoLogon.
    /// </summary>
    public class AccountRegeditViewData
    {
        public string Email { get; set; }

        public string Passcode { get; set; }
    }
}
