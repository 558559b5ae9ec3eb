using CommonRegister.Enums;
using CommonRegister.HelpersInternal;
using CommonRegister.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CommonRegister.ViewModels
{
    /// <summary>
    /// Base of the account view models: runs an operation off the UI thread and reports its
    /// result through ViewData to the loaded views (ViewControlBase).
    /// </summary>
    internal abstract class RegisterViewModelBase<T> where T : ViewDataBase, new()
    {
        internal T ViewData { get; } = new T();

        protected void RunSingleStepMethod(EnumCommonRegisterOperateType operate, Func<int> work)
        {
            Task.Run(() =>
            {
                int result = work();
                ViewData.CurrentOperate = operate;
                ViewData.ResultType = (EnumResultType)result;
                ViewData.RaiseOperateEnded();
            });
        }

        /// <summary>
        /// An authenticated GET of the account API; the answer's data goes to onSuccess.
        /// </summary>
        protected int GetInfo<TResp>(string accessToken, string relPath, Action<TResp> onSuccess = null)
        {
            var header = new Dictionary<string, string>();
            header.Add("Authorization", "Bearer " + accessToken);
            return HttpClientHelper.Get<TResp>(relPath, onSuccess ?? (data => { }), header);
        }
    }
}
