namespace CommonRegister.Helpers
{
    /// <summary>
    /// The edition the buy hook is asked for; the host sends Plus to the web store always.
    /// </summary>
    public enum EnumBuyType
    {
        Standard,
        Plus
    }
}
