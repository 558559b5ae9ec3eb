namespace CommonRegister.Models
{
    /// <summary>
    /// Design-time data of the register window (DesignData); it holds nothing.
    /// </summary>
    struct RegisterData
    {
    }
}
