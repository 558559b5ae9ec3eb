namespace CommonRegister.Helpers
{
    /// <summary>
    /// The pages CommonUrlAction.OnJumpLink opens through the host's hooks.
    /// </summary>
    public enum EnumLinkType
    {
        AccountCenter,
        buy,
        CustomerCenter,
        TermsService,
        PrivacyPolicy,
        Support
    }
}
