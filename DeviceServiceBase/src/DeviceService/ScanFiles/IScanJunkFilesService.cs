/*
 * Declares junk-file scanning and cleaning for a device, started by handle. Start, progress and
 * completion are reported through three events that share one argument type, each carrying a size,
 * a message and the JunkFileType being handled.
 */
namespace DeviceService.ScanFiles
{
    /// <summary>
    /// AppCaches is 0 and is the default for an unset FileType or ScanType.
    /// </summary>
    public enum JunkFileType
    {
        AppCaches,
        AppCookies,
        AppTempFiles,
        CrashLogs,
        Downloads,
        PhotoCaches,
        UserStorage,
        RadioTemp
    }

    public class JunkFileInfo
    {
        public string Name { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public JunkFileType FileType { get; set; }
    }

    public class JunkFilesProgressEventArgs : System.EventArgs
    {
        public long Size { get; set; }
        public string Message { get; set; }
        public JunkFileType ScanType { get; set; }
    }

    public delegate void JunkFilesProgressEventHandler(object sender, JunkFilesProgressEventArgs args);
    public interface IScanJunkFilesService
    {
        event JunkFilesProgressEventHandler JunkFilesStartEvent;
        event JunkFilesProgressEventHandler JunkFilesCompleteEvent;
        event JunkFilesProgressEventHandler JunkFilesProgressEvent;

        void StartScanJunkFiles(int deviceHandle);
        void StartCleanJunkFiles(int deviceHandle);
    }


}
