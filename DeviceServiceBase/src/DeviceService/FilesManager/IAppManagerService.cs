/*
 * Declares listing and removing a device's apps by handle, with progress reported as each app
 * loads. LoadAppProgressEventArgs pairs one AppInfoWrapper with LoadCount of TotalCount, for
 * example 3 of 40 apps.
 */
using System;
using System.Collections.Generic;

namespace DeviceService.FilesManager
{
    public class AppInfoWrapper
    {
        public string Name { get; set; }
        public string Identifier { get; set; }
        public string Version { get; set; }
        public long Size { get; set; }
        public long DocumentSize { get; set; }
        public byte[] Icon { get; set; }
    }

    public class LoadAppProgressEventArgs: EventArgs
    {
        public AppInfoWrapper Info { get; set; }
        public int LoadCount { get; set; }
        public int TotalCount { get; set; }
    }

    public delegate void LoadAppProgressEventHandler(object sender, LoadAppProgressEventArgs args);

    public interface IAppManagerService
    {
        event LoadAppProgressEventHandler LoadAppProgressEvent;

        List<AppInfoWrapper> GetApps(int handle);

        int UninstallApp(int handle, AppInfoWrapper wrapper);
    }
}
