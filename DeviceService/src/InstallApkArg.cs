/*
 * Declares the install-progress delegate and its argument, one double set by
 * OnInstallApkProgressChanged; the shown code places no range on it.
 */
using System;

namespace DeviceService
{
    public delegate void InstallApkProgressChangeEventHandle(object sender, InstallApkProgressChangeArgs args);
    public class InstallApkProgressChangeArgs : EventArgs
    {
        public InstallApkProgressChangeArgs()
        {

        }
        private double progressValue;

        public double ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; }
        }
    }
}
