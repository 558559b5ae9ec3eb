namespace CommonRegister.Models.HttpJsons.AccountSystem
{
    /// <summary>
    /// Body of the e-mail code, sign-up and password reset calls; type is "signup" or "reset".
    /// </summary>
    class AccountCodeRequestJson
    {
        public string email { get; set; }

        public string type { get; set; }

        public string code { get; set; }

        public string password { get; set; }

        public int pid { get; set; }
    }
}
