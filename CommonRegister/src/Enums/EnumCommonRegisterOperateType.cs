namespace CommonRegister.Enums
{
    /// <summary>
    /// The operation whose result a view model reports to the views.
    /// </summary>
    public enum EnumCommonRegisterOperateType
    {
        LogOn,
        LogOut,
        GetVertifyCode,
        CheckVertifyCode,
        Signup,
        ChangePassword,
        GetPermissions
    }
}
