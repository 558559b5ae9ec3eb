/*
 * Runs one authenticated background request for the account's licences, stores them in
 * AccountInfoViewData and reports the outcome through RunSingleStepMethod.
 */
using CommonRegister.Enums;
using CommonRegister.Helpers;
using CommonRegister.Models;
using CommonRegister.Models.HttpJsons;
using System.Collections.Generic;

namespace CommonRegister.ViewModels.NewRegister
{
    /// <summary>
    /// Fetches the logged-on account's licences for AccountInfoView.
    /// </summary>
    internal class AccountInfoViewModel : RegisterViewModelBase<AccountInfoViewData>
    {
        internal void GetZendeLioPermissions(string accessToken)
        {
            RunSingleStepMethod(EnumCommonRegisterOperateType.GetPermissions, () =>
            {
                // The query carries the host product's id, e.g. id 7 gives
                // "/api/v1/permissions?pid=7".
                var result = GetInfo<List<ZendeLioPermissionsDataJson>>(accessToken, "/api/v1/permissions?pid=" + ResourceDictionaryHelper.ProductInfo.ProductID, (data) =>
                {
                    // The list is kept in ViewData, which the views receive with OperateEnded.
                    ViewData.ZendeLioPermissions = data;
                });
                // AccountInfoView shows the account on None, its "no error" state.
                return result == (int)EnumResultType.Success ? (int)EnumResultType.None : result;
            });
        }
    }
}
