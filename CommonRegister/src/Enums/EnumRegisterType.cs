namespace CommonRegister.Enums
{
    /// <summary>
    /// Kind of product, from ProductInfo: a tool gets its own text when the account has no licence.
    /// </summary>
    public enum EnumRegisterType
    {
        normal,
        tool
    }
}
