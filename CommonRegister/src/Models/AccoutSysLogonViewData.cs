using CommonRegister.Models.HttpJsons.AccountSystem;

namespace CommonRegister.Models
{
    /// <summary>
    /// The logged-on account: its e-mail, password and the token answer of the account API.
    /// </summary>
    public class AccoutSysLogonViewData : ViewDataBase
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public LogonAccountResponseData UserInfo { get; set; }
    }
}
