using System.Collections.Generic;

namespace CommonRegister.Models.HttpJsons.AccountSystem
{
    /// <summary>
    /// Answer of /api/v1/oauth/token; it is also cached in the registry.
    /// </summary>
    public class LogonAccountResponseData
    {
        public string access_token { get; set; }

        public string token_type { get; set; }

        public int expires_in { get; set; }

        public AccountAuthJson auth { get; set; }
    }

    /// <summary>
    /// The account's device allowance: total_devices (-1 for no limit), used_devices, and the ids
    /// of the devices already counted.
    /// </summary>
    public class AccountAuthJson
    {
        public int total_devices { get; set; }

        public int used_devices { get; set; }

        public List<string> devices { get; set; }
    }
}
