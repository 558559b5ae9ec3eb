using CommonRegister.Enums;

namespace CommonRegister.ViewModels.NewRegister
{
    /// <summary>
    /// Sets a new password for an account with a code that the account API e-mails.
    /// </summary>
    internal class ResetAccountPasswordViewModel : SignupAccountViewModel
    {
        protected override string CodeType
        {
            get { return "reset"; }
        }

        internal override void DoAction(string email, string code, string password)
        {
            RunSingleStepMethod(EnumCommonRegisterOperateType.ChangePassword, () => SendWithCode("/api/v1/account/reset-password", email, code, password));
        }
    }
}
