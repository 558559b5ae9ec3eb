/*
 * Runs the WPF application's startup and shutdown. Startup reads the command-line arguments, loads
 * the language dictionaries, checks whether files were modified, sends launch and PC reports to an
 * analytics manager, copies the adb and 7z tools into folders at the system drive root, blocks
 * system sleep, and then shows the main window modally. Shutdown undoes what outlives the window:
 * it sends a close report, kills the helper tools unless started in toolkit mode, and restores
 * sleep. The crash handler does the same tool cleanup on the UI thread after showing an error
 * dialog, using the command service that startup resolves into a shared field.
 */
using AppService;
using AppService.Component;
using AppService.Core;
using log4net;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Reflection;
using TS.UI.Win32;
using ReibootForAndroid.Manager;
using ReibootForAndroid.Controls;
using TSCommon;
using ReibootForAndroid.Helper;

namespace ReibootForAndroid
{
    public partial class App : TSApplication, ITSApplication
    {
        #region Startup
        /// <summary>
        /// One logger, named after App.xaml, is shared by every method in the class.
        /// </summary>
        ILog logger = log4net.LogManager.GetLogger("App.xaml");
        public static bool IsRegister=false;
        /// <summary>
        /// Resolved from the IoC container during startup; OnExit and the crash handler use it to
        /// run the TASKKILL commands.
        /// </summary>
        IPublicMethod methodService;
        private void App_Startup(object sender, StartupEventArgs e)
        {
            try
            {

                // Parsed first because OnExit later reads IsToolkit from this helper to decide
                // whether to kill the tools.
                StartupParameterHelper.Instance.Init(e.Args);

                // A failure here does not stop startup, because InitLanguageService catches its
                // own exceptions and returns 0.
                InitLanguageService();

                // When the check reports modified files, the upgrade link is opened and
                // OnCheckFilesBeModified ends the process with Environment.Exit, so none of the
                // steps below run.
                if (SecurityLaunchCLR.__n6fb921e7dcc6c52da81a8987.Instance().CheckFilesBeModified())
                {
                    TSCommon.__nca5b25da1ca0d18ff8ad9751.Instance().JumpLink(ProductLinkType.Upgrade, string.Empty);
                    this.OnCheckFilesBeModified();
                }
                // Asynchronous start report; OnExit sends the matching Close report synchronously
                // so it goes out before the process ends.
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.CrashRate, GAction.Start, "");
                GetPCInfo();
                // ToString(4) keeps all four version parts, for example 1.2.3.4.
                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString(4);
                logger.Info("Program start: " + version);
                // Both copy methods return 1 or 0, but startup ignores the result and continues
                // either way.
                CopyAdbExe();
                Copy7ZExe();
                methodService = IoC.Get<IPublicMethod>();
                // Blocks system sleep while the app runs; OnExit and the crash handler call
                // ResotreSleep to undo it.
                SystemSleepManagement.PreventSleep(true);
                ComRegisterHelper.Init();
                DiscountCodeHelper.Instance.RefreshDiscountCode();
                Application.Current.MainWindow = new MainWindow();
                // ShowDialog blocks until the main window closes. An exception in startup is logged
                // and ends the app, which would otherwise run on without a window.
                Application.Current.MainWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                logger.Error("App Start Exception :" + ex);
                // Shutdown makes WPF run OnExit, so the tool cleanup and sleep restore still
                // happen after a failed start.
                Shutdown();
            }
        }


        /// <summary>
        /// Kills every other process with this process's name, skipping its own Id. The try wraps
        /// the whole loop, so the first Kill that throws ends the loop and the rest are left
        /// running.
        /// </summary>
        private void KillOldProcess()
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (Process p in processesByName)
                {
                    if (p.Id != currentProcess.Id)
                    {
                        p.Kill();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copy Adb.exe to Local Temp Windows File
        /// </summary>
        private int CopyAdbExe()
        {
            string windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            // Guards Substring(0, 3); a shorter path skips the copy and the method returns 0.
            if (windowsFolder.Length >= 3)
            {
                // With the system folder at C:\Windows, the first three characters give "C:\", so
                // the target folder is C:\peldabex\adb on the system drive.
                string targetFolder = windowsFolder.Substring(0, 3) + "peldabex\\adb";
                try
                {
                    if (!Directory.Exists(targetFolder))
                    {
                        Directory.CreateDirectory(targetFolder);
                    }
                    // Checked again so the copy runs only when the folder now exists.
                    if (Directory.Exists(targetFolder))
                    {
                        try
                        {
                            // Running adb processes are killed and awaited before copying, since a
                            // running adb.exe cannot be overwritten. Any failure here is ignored
                            // and the copy is still tried.
                            Process[] processesByName = Process.GetProcessesByName("adb");
                            if (processesByName != null)
                            {
                                if (processesByName.Length > 0)
                                {
                                    foreach (Process process in processesByName)
                                    {
                                        process.Kill();
                                        process.WaitForExit();
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                        // The source is relative to the current directory, not the app's base
                        // directory. A missing source file is skipped silently, so 1 is returned
                        // even if nothing was copied.
                        string sourceFolder = Environment.CurrentDirectory + "\\adb";
                        List<string> fileNames = new List<string>();
                        fileNames.Add("adb.exe");
                        fileNames.Add("fastboot.exe");
                        fileNames.Add("AdbWinApi.dll");
                        fileNames.Add("AdbWinUsbApi.dll");
                        foreach (string fileName in fileNames)
                        {
                            string sourceFileName = Path.Combine(sourceFolder, fileName);
                            string destFileName = Path.Combine(targetFolder, fileName);
                            if (File.Exists(sourceFileName))
                            {
                                // Overwrite is on, so each start replaces the copies left by a
                                // previous run.
                                File.Copy(sourceFileName, destFileName, true);
                            }
                        }
                        return 1;
                    }
                }
                catch (Exception ex)
                {
                    // Only the log records the failure; the method falls through to return 0.
                    logger.Error("CopyAdbExe exception: " + ex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Copy 7z.exe to Local Temp Windows File
        /// </summary>
        private int Copy7ZExe()
        {
            // Same steps as the adb copy, except that no processes are killed first.
            string windowsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (windowsFolder.Length >= 3)
            {
                // Same drive-root rule as the adb copy: C:\Windows gives C:\peldabex\7z.
                string targetFolder = windowsFolder.Substring(0, 3) + "peldabex\\7z";
                try
                {
                    if (!Directory.Exists(targetFolder))
                    {
                        Directory.CreateDirectory(targetFolder);
                    }
                    if (Directory.Exists(targetFolder))
                    {
                        string sourceFolder = Environment.CurrentDirectory + "\\7z";
                        List<string> fileNames = new List<string>();
                        fileNames.Add("7z.exe");
                        fileNames.Add("7z.dll");
                        foreach (string fileName in fileNames)
                        {
                            string sourceFileName = Path.Combine(sourceFolder, fileName);
                            string destFileName = Path.Combine(targetFolder, fileName);
                            if (File.Exists(sourceFileName))
                            {
                                File.Copy(sourceFileName, destFileName, true);
                            }
                        }
                        return 1;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("CopyAdbExe exception: " + ex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Crash handler. Sleep is restored first so the machine can sleep again even if the later
        /// steps fail.
        /// </summary>
        void BugSplat_HappendBugSplateEvent(object sender, EventArgs e)
        {
            SystemSleepManagement.ResotreSleep();
            string errorInfo = string.Format(Components.LanSer.GetString("error_dialog_stopped_working"));
            // The dialog and the tool cleanup run on the UI thread. Errors from any TASKKILL call
            // are swallowed and skip the remaining calls.
            Execute.OnUIThread(() =>
            {
                OkMessageDialogCustom.ShowMessage(errorInfo, "");
                try
                {
                    string strError = string.Empty;
                    string strOutput = string.Empty;
                    // /F forces termination and /T also ends each process's child processes;
                    // outputs and errors are ignored.
                    methodService.CallCmd("TASKKILL /F /IM fastboot.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM adb.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM repair.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM InstallAndDriver.exe /T", out strError, out strOutput);
                }
                catch
                {
                    // Nothing to do..
                }
            });
        }
        #endregion
        /// <summary>
        /// Runs the cleanup steps in order. The catch logs any failure and skips the steps after
        /// it, and finally still hands over to the base class.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // send close ga
                SendGAManager.GetInstance().SendGAReportSync(GACategory.CrashRate, GAction.Close, "");

                ReleaseSingleMutex();

                // In toolkit mode the helper tools are left running; otherwise every instance of
                // them is force-killed.
                if (!StartupParameterHelper.Instance.IsToolkit)
                {
                    string strError = string.Empty;
                    string strOutput = string.Empty;
                    methodService.CallCmd("TASKKILL /F /IM adb.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM fastboot.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM repair.exe /T", out strError, out strOutput);
                    methodService.CallCmd("TASKKILL /F /IM InstallAndDriver.exe /T", out strError, out strOutput);
                }
                SystemSleepManagement.ResotreSleep();
                logger.Info("Program close.");
            }
            catch (Exception ex)
            {
                logger.Error("OnExit Error, Error info : " + ex);
            }
            finally
            {
                // Runs whether or not cleanup threw, so the base exit handling is never skipped.
                base.OnExit(e);
            }
        }

        private void ReleaseSingleMutex()
        {

        }

        /// <summary>
        /// Sends the installed UI culture name and the Windows caption read over WMI as PC reports.
        /// Any exception, including one from a query with no result, is swallowed so startup
        /// continues.
        /// </summary>
        private void GetPCInfo()
        {
            try
            {
                string sysLang = System.Globalization.CultureInfo.InstalledUICulture.Name;
                // The using declarations dispose the searcher and results when the method returns.
                using var searcher = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem");
                using var results = searcher.Get();
                var name = (from x in results.Cast<ManagementObject>() select x.GetPropertyValue("Caption")).FirstOrDefault();
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.PC, GAction.SysOS, name.ToString());
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.PC, GAction.SysLanguage, sysLang);
            }
            catch { }
        }



        /// <summary>
        /// Loads AppConfig.dat from the config folder under the base directory, then overwrites its
        /// Version with the entry assembly's version. BuildTime is the last write time of this
        /// assembly's file, formatted as a short date in the current culture.
        /// </summary>
        public AppConfig InitConfig()
        {
            AppConfig config = AppConfig.ReadFromBinaryFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config", "AppConfig.dat"));
            config.Version = Assembly.GetEntryAssembly().GetName().Version;
            config.BuildTime = File.GetLastWriteTime(this.GetType().Assembly.Location).ToShortDateString();
            // Logs the site joined to the entry module name; site abc with module App.exe gives
            // "Mutex:abc_App.exe".
            logger.Info("Mutex:" + config.Site + "_" + Assembly.GetEntryAssembly().ManifestModule.Name);
            return config;
        }

        /// <summary>
        /// Logs the exception only; no message is shown to the user.
        /// </summary>
        public void OnExceptionExitMessage(Exception ex)
        {
            logger.Error(ex);
        }

        public void OnRestart()
        {
        }


        /// <summary>
        /// Shows the dialog modally, then ends the process with exit code 0 once it closes.
        /// </summary>
        public void OnCheckFilesBeModified()
        {
            Window window = new Dialog.AntiCrackDialog();

            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            window.ShowDialog();

            System.Environment.Exit(0);
        }
        /// <summary>
        /// 初始化语言文件服务
        /// </summary>
        /// <returns></returns>
        private int InitLanguageService()
        {
            // Returns 0 when no language service is registered or Init throws, and 1 when Init
            // succeeds.
            int nResult = 0;
            ILanguageService lanSer = IoC.Get<ILanguageService>();
            if (lanSer == null)
            {
                return nResult;
            }
            try
            {
                // Passes twelve language files. The siteoforigin pack URIs resolve against the
                // folder the application was launched from, so the Languages folder must ship
                // beside the executable.
                lanSer.Init(null,
                            new System.Collections.Generic.List<Uri>()
                    {
                        new Uri("pack://siteoforigin:,,,/Languages/de.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/en.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/es.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/fr.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/it.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/ja.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/ko.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/pt.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/ru.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/ar.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/zhcn.xaml", UriKind.RelativeOrAbsolute),
                        new Uri("pack://siteoforigin:,,,/Languages/zhtw.xaml", UriKind.RelativeOrAbsolute)
                    });
                nResult = 1;
            }
            catch (Exception ex)
            {
                // The exception goes to the console, not the log file.
                Console.WriteLine(ex);
            }
            return nResult;
        }

        /// <summary>
        /// Returns the merged dictionary loaded from the en-US language resource, or null when none
        /// matches.
        /// </summary>
        private ResourceDictionary GetDefaultLanguageFile()
        {
            return Application.Current.Resources.MergedDictionaries
                 .FirstOrDefault(p => (p.Source.OriginalString == "/ReibootForAndroid;component/Languages/en-US.xaml"));
        }
    }
}
