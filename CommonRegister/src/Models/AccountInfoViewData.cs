using CommonRegister.Models.HttpJsons;
using System.Collections.Generic;

namespace CommonRegister.Models
{
    /// <summary>
    /// The account's licences, as the account API lists them.
    /// </summary>
    public class AccountInfoViewData : ViewDataBase
    {
        public List<ZendeLioPermissionsDataJson> ZendeLioPermissions { get; set; }
    }
}
