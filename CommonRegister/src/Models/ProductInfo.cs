using CommonRegister.Enums;

namespace CommonRegister.Models
{
    /// <summary>
    /// The host product, read by the host from its register.json. ApiUrl is the base address of
    /// the account API (e.g. "http://127.0.0.1:5080"); the three page addresses are opened in the
    /// browser for the account centre, the terms of service and the privacy policy.
    /// </summary>
    public class ProductInfo
    {
        public int ProductID { get; set; }

        public string ProductName { get; set; }

        public string ApiUrl { get; set; }

        public string ClientID { get; set; }

        public string ClientSecret { get; set; }

        public EnumRegisterType RegisterType { get; set; }

        public string AccountCenterUrl { get; set; }

        public string TermsUrl { get; set; }

        public string PrivacyUrl { get; set; }
    }
}
