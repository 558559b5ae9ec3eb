namespace CommonRegister.Interfaces
{
    /// <summary>
    /// The host's logger, handed to ResourceDictionaryHelper.InitLogger; LogHelper writes to it.
    /// </summary>
    public interface ICommonLoger
    {
        void WriteLog(string msg);

        void WriteErrorLog(string msg);
    }
}
