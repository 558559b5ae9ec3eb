/*
 * Field names follow the OAuth password grant and serialise unchanged; pid is a string here,
 * unlike the int pid of CheckPermissionJson.
 */
namespace CommonRegister.Models.HttpJsons.AccountSystem
{
    class LogonAccountRequestJson
    {
        public string grant_type { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string equipment { get; set; }

        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string pid { get; set; }
    }

    enum GrantType
    {
        password
    }
}
