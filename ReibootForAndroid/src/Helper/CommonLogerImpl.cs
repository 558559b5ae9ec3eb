using CommonRegister.Interfaces;
using log4net;

namespace ReibootForAndroid.Helper
{
    /// <summary>
    /// Writes the account library's log lines to the program's log.
    /// </summary>
    public class CommonLogerImpl : ICommonLoger
    {
        private static readonly ILog logger = LogManager.GetLogger("CommonRegister");

        public void WriteLog(string msg)
        {
            logger.Info(msg);
        }

        public void WriteErrorLog(string msg)
        {
            logger.Error(msg);
        }
    }
}
