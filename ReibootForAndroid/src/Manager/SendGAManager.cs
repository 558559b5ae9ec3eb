/*
 * Usage events become log lines here: callers pick a category and an action from the enums, the
 * enum overloads turn both into their member names, and the string overload writes one Info line
 * through the "SendGAManager" logger. One instance is built with the class and handed out by
 * GetInstance, and it holds no state of its own.
 */
using log4net;

namespace ReibootForAndroid.Manager
{
    public enum GACategory
    {
        AndroidRepair,
        Buy,
        CrashRate,
        Device,
        HomeFeature,
        PC,
        SystemClean
    }

    /// <summary>
    /// Actions sit under comments naming the category they belong to, but nothing checks that a
    /// report pairs them that way.
    /// </summary>
    public enum GAction
    {
        // CrashRate
        Start,
        Close,
        // PC
        SysOS,
        SysLanguage,
        // Device
        SystemVersion,
        Brand,
        Model,
        // HomeFeature
        ClickEnterFastboot,
        EnterFastbootFinish,
        ClickExitFastboot,
        StartExitFastboot,
        ExitFastbootFinish,
        ClickEnterRecovery,
        EnterRecoveryFinish,
        ClickExitRecovery,
        ClickEnterDownload,
        ClickExitDownload,
        StartExitDownload,
        ExitDownloadFinish,
        ClickSystemCleanCache,
        ClickAndroidRepair,
        // SystemClean
        SystemCleanStart,
        SystemCleanCompleted,
        // AndroidRepair
        SelectDevciePageNext,
        DownloadCompletedPage,
        ClickStartRepair,
        ClickContinueRepair,
        DeviceIntoDownloadMode,
        VerifyingFirmware,
        VerifyingFirmwareSuccess,
        RepairingDevice,
        RepairSuccess,
        RepairFailed,
        RepairFailedTryAgain,
        RepairFailedInDownloadMode,
        SubmitDeviceInformation,
        SubmitTime,
        // Buy
        ExitFastbootBuy,
        DownloadbootBuy,
        SystemCleanBuy,
        AndroidBuy
    }

    /// <summary>
    /// Usage reports (category, action, label). The analytics service is not rebuilt: each report
    /// is written to the program's log.
    /// </summary>
    public class SendGAManager
    {
        private static readonly ILog logger = LogManager.GetLogger("SendGAManager");
        private static readonly SendGAManager m_instance = new SendGAManager();

        public static SendGAManager GetInstance()
        {
            return m_instance;
        }

        /// <summary>
        /// With no label, (Device, Brand) is logged as "GA Device / Brand / ".
        /// </summary>
        public void SendGAReportAsyn(GACategory category, GAction action, string label = "")
        {
            SendGAReportAsyn(category.ToString(), action.ToString(), label);
        }

        public void SendGAReportAsyn(string category, string action, string label)
        {
            // A null label concatenates as empty text, so it logs the same as "".
            logger.Info("GA " + category + " / " + action + " / " + label);
        }

        /// <summary>
        /// Takes the same path as the enum SendGAReportAsyn, but the label must be given.
        /// </summary>
        public void SendGAReportSync(GACategory category, GAction action, string label)
        {
            SendGAReportAsyn(category.ToString(), action.ToString(), label);
        }
    }
}
