namespace CommonRegister.Enums
{
    /// <summary>
    /// Result of a check or of an account call. The account API answers with the member's name
    /// (HttpClientHelper parses it), and the views show the text "ComRg_Text_Error_" + name.
    /// </summary>
    public enum EnumResultType
    {
        None,
        Success,
        UnkownException,
        NetworkError,
        ExpireOrNotRegister,
        PcOverLimit,
        EmailEmpty,
        EmailInputError,
        EmailError,
        EmailNotExist,
        EmailPwdInputError,
        AlreadyRegistered,
        PasswordEmpty,
        PasswordInputError,
        PasswordEqualsEmail,
        PasswordInverseEmail,
        PasswordEqualsOld,
        CodeEmpty,
        CodeInputError,
        VertifyCodeError,
        TokenExpired,
        TooRecent
    }
}
