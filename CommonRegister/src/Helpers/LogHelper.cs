using CommonRegister.Interfaces;
using System.Diagnostics;

namespace CommonRegister.Helpers
{
    /// <summary>
    /// Writes to the logger that the host gave to ResourceDictionaryHelper.InitLogger, and also to
    /// Trace when the host asked for it.
    /// </summary>
    static class LogHelper
    {
        internal static ICommonLoger Logger;
        internal static bool WriteTrace;

        internal static void WriteLog(string msg, params object[] args)
        {
            // Messages carry exception texts with braces, so they are formatted only with arguments.
            if (args.Length > 0)
            {
                msg = string.Format(msg, args);
            }
            Logger?.WriteLog(msg);
            if (WriteTrace)
            {
                Trace.WriteLine(msg);
            }
        }

        internal static void WriteErrorLog(string msg)
        {
            Logger?.WriteErrorLog(msg);
            if (WriteTrace)
            {
                Trace.WriteLine(msg);
            }
        }
    }
}
