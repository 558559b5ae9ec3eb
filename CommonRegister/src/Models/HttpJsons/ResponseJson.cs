namespace CommonRegister.Models.HttpJsons
{
    /// <summary>
    /// Every answer of the account API: code is the name of an EnumResultType member, data the
    /// payload when code is "Success".
    /// </summary>
    class ResponseJson<T>
    {
        public string code { get; set; }

        public T data { get; set; }
    }
}
