/*
 * Validates an e-mail, code and password locally, then posts them to the account API on a worker
 * thread. Each action goes through RunSingleStepMethod, so its result code reaches the views with
 * OperateEnded. The code is first requested with GetVertifyCode and later sent back with DoAction.
 * Both requests carry CodeType, so a subclass overriding it, like ResetAccountPasswordViewModel,
 * reuses the same flow.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.HelpersInternal;
using CommonRegister.Models;
using CommonRegister.Models.HttpJsons.AccountSystem;

namespace CommonRegister.ViewModels.NewRegister
{
    /// <summary>
    /// Signs up an account with a code that the account API e-mails.
    /// </summary>
    internal class SignupAccountViewModel : RegisterViewModelBase<ViewDataBase>
    {
        /// <summary>
        /// What the e-mailed code is for: "signup" or "reset".
        /// </summary>
        protected virtual string CodeType
        {
            get { return "signup"; }
        }

        /// <summary>
        /// Virtual so a subclass can post to another path under another operation type.
        /// </summary>
        internal virtual void DoAction(string email, string code, string password)
        {
            RunSingleStepMethod(EnumCommonRegisterOperateType.Signup, () => SendWithCode("/api/v1/account/register", email, code, password));
        }

        internal void GetVertifyCode(string email)
        {
            RunSingleStepMethod(EnumCommonRegisterOperateType.GetVertifyCode, () => SendCode(email));
        }

        /// <summary>
        /// On a bad e-mail the check's code is returned and the API is not contacted; otherwise the
        /// post's result is returned and its answer data ignored.
        /// </summary>
        internal int SendCode(string email)
        {
            var result = ViewHelper.CheckEmail(email);
            if (result != (int)EnumResultType.Success)
            {
                return result;
            }
            var request = new AccountCodeRequestJson();
            request.email = email;
            request.type = CodeType;
            return HttpClientHelper.Post<object>("/api/v1/account/send-code", request, (data) => { });
        }

        /// <summary>
        /// Checks the e-mail, code and password, then sends them with the product id to relPath.
        /// </summary>
        internal int SendWithCode(string relPath, string email, string code, string password)
        {
            // The checks run e-mail, code, password and stop at the first failure, whose code is
            // returned; a bad e-mail is reported even when the password is bad too.
            var result = ViewHelper.CheckEmail(email);
            if (result == (int)EnumResultType.Success)
            {
                result = ViewHelper.CheckCode(code);
            }
            if (result == (int)EnumResultType.Success)
            {
                // The password check is also given the e-mail.
                result = ViewHelper.CheckPassword(password, email);
            }
            if (result != (int)EnumResultType.Success)
            {
                return result;
            }
            var request = new AccountCodeRequestJson();
            request.email = email;
            request.type = CodeType;
            request.code = code;
            request.password = password;
            // The host product's id goes with the request.
            request.pid = ResourceDictionaryHelper.ProductInfo.ProductID;
            return HttpClientHelper.Post<object>(relPath, request, (data) => { });
        }
    }
}
