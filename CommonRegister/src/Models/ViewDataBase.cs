using CommonRegister.Enums;
using System;

namespace CommonRegister.Models
{
    /// <summary>
    /// State of a view model's last operation. RegisterViewModelBase sets it and raises
    /// OperateEnded, which the loaded views receive.
    /// </summary>
    public class ViewDataBase
    {
        internal static event Action<EnumCommonRegisterOperateType, ViewDataBase> OperateEnded;

        public EnumCommonRegisterOperateType CurrentOperate { get; set; }

        public EnumResultType ResultType { get; set; }

        internal void RaiseOperateEnded()
        {
            OperateEnded?.Invoke(CurrentOperate, this);
        }
    }
}
