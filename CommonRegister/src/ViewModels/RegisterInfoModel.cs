namespace CommonRegister.ViewModels
{
    /// <summary>
    /// Sent with RegisterStateChangedAction beside the registration result.
    /// </summary>
    public class RegisterInfoModel
    {
    }
}
