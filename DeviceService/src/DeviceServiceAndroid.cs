/*
 * Tracks one Android device's connection and authorization state and republishes it as
 * DeviceModeChangedEvent, mostly through the shared instance from GetInstance. ConnectDevice
 * starts ConnectDeviceThread and DebugingModeListenThread as long-running tasks. Reports, as
 * IsAuthorizationThread shows, enter through OnDeviceModeChanged, which filters repeats, calls
 * GetDeviceInfo and raises the event with m_currentDeviceInfo. Module1 calls read the device
 * through m_androidBaseInfo, while GetAndroidRomType and GetAndroidSysVersion read the cached
 * device info. Dispose cancels the three token sources and clears the shared instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceService
{
    public partial class DeviceServiceAndroid : IDeviceService, IDisposable
    {
        /// <summary>
        /// DetectAuthorization and DeviceIsRoot test m_androidBaseInfo for null, but
        /// IsAuthorizationThread dereferences it directly, so it must point at valid memory
        /// whenever m_isConnected is true.
        /// </summary>
        public unsafe __AndBaseInfo* m_androidBaseInfo;
        public unsafe void* m_deviceHandle;
        public unsafe AnDevice* m_Andevice;
        public int m_deviceStatus;
        /// <summary>
        /// IsAuthorizationThread polls this flag; clearing it ends that loop with a NO_CONNECT
        /// report.
        /// </summary>
        public bool m_isConnected;
        public bool m_isInstallApk;

        public CancellationTokenSource m_authorTaskCTS;

        private static DeviceServiceAndroid m_instance;

        /// <summary>
        /// m_currentMode takes every reported mode, even one the filter drops, while
        /// m_currentMode_Old and m_iRepeatCount drive the duplicate filter in OnDeviceModeChanged.
        /// </summary>
        private DeviceState m_currentMode;
        private DeviceState m_currentMode_Old;
        private int m_iRepeatCount;

        /// <summary>
        /// Guards instance creation in GetInstance.
        /// </summary>
        public static Mutex _mut = new Mutex();

        public static Mutex _deviceInfoMutex = new Mutex();

        /// <summary>
        /// Cancelled and disposed in Dispose; their tokens go to the tasks started by ConnectDevice
        /// and InstallApk.
        /// </summary>
        private CancellationTokenSource m_connectDeviceTaskCTS;
        private CancellationTokenSource m_debugListenTaskCTS;

        private DeviceInfoWrapper m_currentDeviceInfo;

        private StreamWriter m_logger;

        /// <summary>
        /// Double-checked creation: the outer null test skips the mutex once an instance exists,
        /// and the inner test stops two threads that both saw null from building two services.
        /// </summary>
        public static DeviceServiceAndroid GetInstance()
        {
            if (null == m_instance)
            {
                _mut.WaitOne();
                if (null == m_instance)
                {
                    m_instance = new DeviceServiceAndroid();
                }
                _mut.ReleaseMutex();
            }
            return m_instance;
        }

        /// <summary>
        /// The token sources created here are disposed in Dispose, so ConnectDevice and InstallApk
        /// must run before that; reading Token from a disposed source throws
        /// ObjectDisposedException.
        /// </summary>
        public DeviceServiceAndroid()
        {
            #region init
            m_isConnected = false;
            m_isInstallApk = false;
            m_currentDeviceInfo = new DeviceInfoWrapper();
            m_connectDeviceTaskCTS = new CancellationTokenSource();
            m_debugListenTaskCTS = new CancellationTokenSource();
            m_authorTaskCTS = new System.Threading.CancellationTokenSource();
            m_currentMode_Old = DeviceState.ENUM_DEVICE_STATE_NONE;
            m_iRepeatCount = 0;
            m_logger = null;
            // Every construction overwrites the shared instance, once built, so a direct new
            // replaces what GetInstance returns.
            m_instance = this;
            #endregion
        }

        private void th()
        {
        }

        public virtual int GetInitResult()
        {
            return 0;
        }

        /// <summary>
        /// Returns 1 as soon as both tasks are queued; a token only keeps its task from starting
        /// when the source was cancelled first.
        /// </summary>
        public virtual int ConnectDevice()
        {
            {
                var connectDeviceToken = m_connectDeviceTaskCTS.Token;
                // LongRunning hints the scheduler to give each loop its own thread instead of a
                // pool thread.
                Task.Factory.StartNew(ConnectDeviceThread, null, connectDeviceToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);

                var debugListenToken = m_debugListenTaskCTS.Token;
                Task.Factory.StartNew(DebugingModeListenThread, null, debugListenToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            }
            return 1;
        }

        public virtual event DeviceModeChangedEventHander DeviceModeChangedEvent;

        protected virtual void RaiseDeviceModeChangedEvent(object sender, DeviceModeChangedEventArg arg)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null test and the call cannot leave a null invocation.
            DeviceModeChangedEventHander handler = this.DeviceModeChangedEvent;
            if (handler != null)
            {
                handler(sender, arg);
            }
        }

        public virtual event InstallApkProgressChangeEventHandle InstallApkProgressChangeEvent;

        protected virtual void RaiseInstallApkProgressChangeEvent(object sender, InstallApkProgressChangeArgs arg)
        {
            InstallApkProgressChangeEventHandle handler = this.InstallApkProgressChangeEvent;
            if (handler != null)
            {
                handler(sender, arg);
            }
        }

        //发射事件
        public void OnDeviceModeChanged(object sender, EventArgs arg)
        {
            // The cast throws InvalidCastException for any other EventArgs; Enum.ToObject then
            // turns the boxed int or enum value into a DeviceState.
            AndroidModeChangedArgs modeArgs = (AndroidModeChangedArgs)arg;

            DeviceState currentMode = (DeviceState)Enum.ToObject(typeof(DeviceState), modeArgs.Mode);

            m_currentMode = currentMode;
            // The same mode passes three times in a row, then is dropped until another mode
            // arrives. UNAUTHORIZED from IsAuthorizationThread every 100 ms raises events as the
            // count goes 0, 1, 2; the fourth report returns here until a new mode resets the
            // count.
            if (currentMode == m_currentMode_Old)
            {
                if (m_iRepeatCount >= 2)
                {
                    return;
                }
                m_iRepeatCount++;
            }
            else
            {
                m_currentMode_Old = currentMode;
                m_iRepeatCount = 0;
            }

            DeviceModeChangedEventArg e = new DeviceModeChangedEventArg();
            e.DeviceMode = m_currentMode;

            GetDeviceInfo();
            // Handlers receive the shared m_currentDeviceInfo.
            e.DeviceInfo = m_currentDeviceInfo;
            // Handler exceptions are written to the console and swallowed, so the reporting thread
            // that called in keeps running.
            try
            {
                RaiseDeviceModeChangedEvent(sender, e);
            }
            catch (Exception exc)
            {               
                Console.WriteLine(exc.Message);
            }
        }

        /// <summary>
        /// Unlike OnDeviceModeChanged, exceptions from handlers here reach the caller.
        /// </summary>
        public void OnInstallApkProgressChanged(double progressValue)
        {
            InstallApkProgressChangeArgs arg = new InstallApkProgressChangeArgs();
            arg.ProgressValue = progressValue;
            RaiseInstallApkProgressChangeEvent(this, arg);
        }

        public void InstallApk()
        {
            var connectDeviceToken = m_connectDeviceTaskCTS.Token;
            // Shares the connect token, so cancelling that source keeps a not-yet-started install
            // task from running; no scheduler is given, so StartNew uses TaskScheduler.Current.
            Task.Factory.StartNew(InstallApkThread, null, connectDeviceToken);
        }
            
        public void RefreshDevice()
        {
        }

        /// <summary>
        /// Calls Module1.AnAuthenticateShow only when base info is set; a 0 result is logged and
        /// other results are ignored.
        /// </summary>
        public unsafe void DetectAuthorization()
        {
            var baseInfo = m_androidBaseInfo;
            if (null != baseInfo)
            {
                if (Module1.AnAuthenticateShow(baseInfo) == 0)
                {
                    Console.WriteLine("show again done...");
                }
            }
        }

        /// <summary>
        /// Polls every 100 ms while connected: a nonzero m_debugEnableModeAuthentication reports
        /// NORMAL and returns, otherwise UNAUTHORIZED is reported each pass. If the device is or
        /// becomes disconnected, one NO_CONNECT report follows. Reports go through GetInstance, so
        /// they reach the shared instance even if it has been replaced.
        /// </summary>
        public unsafe void IsAuthorizationThread(object param)
        {
            AndroidModeChangedArgs arg = new AndroidModeChangedArgs();
            if(m_isConnected)
            {
                do 
                { 
                    if (m_androidBaseInfo->m_debugEnableModeAuthentication != 0)
                    {
                        arg.Mode = DeviceState.ENUM_DEVICE_STATE_NORMAL;
                        GetInstance().OnDeviceModeChanged(this, arg);
                        return;
                    }
                    arg.Mode = DeviceState.ENUM_DEVICR_STATE_UNAUTHORIZED;
                    GetInstance().OnDeviceModeChanged(this, arg);
                    Thread.Sleep(100);
                }while (m_isConnected);
            }
            arg.Mode = DeviceState.ENUM_DEVICR_STATE_NO_CONNECT;
            GetInstance().OnDeviceModeChanged(this, arg);
        }

        public unsafe bool DeviceIsRoot()
        {
            // Returns false without calling Module1 when no base info is set.
            var info = m_androidBaseInfo;
            if (null != info)
            {
                return Module1.AnDeviceIsRoot(info);
            }
            return false;
        }

        public bool IsInstallApk()
        {
            return m_isInstallApk;
        }

        public tagAndroidRomType GetAndroidRomType()
        {
            // Case-sensitive substring tests in order: "samsung" gives SAMSUNG, but "HUAWEI"
            // matches nothing and, like every unmatched name and a null device info, falls through
            // to XIAOMI. A null Manufacture makes Contains throw NullReferenceException.
            var deviceInfo = m_currentDeviceInfo;
            if(deviceInfo != null)
            {
                string manufature = deviceInfo.Manufacture;
                if (manufature.Contains("samsung"))
                {
                    return tagAndroidRomType.TAG_ANDROID_ROM_TYPE_SAMSUNG;
                }
                else if (manufature.Contains("Huawei"))
                {
                    return tagAndroidRomType.TAG_ANDROID_ROM_TYPE_HUAWEI;
                }
                else if (manufature.Contains("Vivo"))
                {
                    return tagAndroidRomType.TAG_ANDROID_ROM_TYPE_VIVO;
                }
            }
            return tagAndroidRomType.TAG_ANDROID_ROM_TYPE_XIAOMI;
        }

        /// <summary>
        /// Parses the major and minor number, so "7.1.2" gives 7.1 and "10" gives 10.
        /// </summary>
        public double GetAndroidSysVersion()
        {
            // Returns 0.0 with no device info, 5.0 for a null or empty version, and 5.0 when no
            // leading number matches; "R" gives an empty match, TryParse fails, and 5.0 is
            // returned.
            var deviceInfo = m_currentDeviceInfo;
            if (deviceInfo != null)
            {
                string sysVersion = deviceInfo.SysVersion;
                if (sysVersion != null && sysVersion.Length >= 1)
                {
                   string sysVersionNumStr = Regex.Match(sysVersion, @"^\d+(\.\d+)?").Value;
                    double sysVersionNum = 0;
                    // The invariant culture keeps '.' as the decimal separator, so "7.1" parses as
                    // 7.1 even under a comma locale.
                    if(Double.TryParse(sysVersionNumStr, NumberStyles.Float, CultureInfo.InvariantCulture, out sysVersionNum))
                    {
                        return sysVersionNum;
                    }
                    else
                    {
                        return 5.0;
                    }
                }
                else
                {
                    return 5.0;
                }
            }
            else
            {
                return 0.0;
            }
        }

        public void WriteLogger(string str)
        {
        }

        /// <summary>
        /// MEIZU and MEIZU2 share one brand name, and any vendor without a case yields an empty
        /// string.
        /// </summary>
        string GetBrandByVid(AndroidVenderId vid)
        {
            switch(vid)
            {
                case AndroidVenderId.GOOGLE:{
                        return "Google";
                }
                case AndroidVenderId.SAMSUNG:
                {
                    return "Samsung";
                }
                case AndroidVenderId.HUAWEI:
                {
                    return "HuaWei";
                }
                case AndroidVenderId.HTC:
                {
                    return "HTC";
                }
                case AndroidVenderId.LG:
                {
                    return "LG";
                }

                case AndroidVenderId.MOTOROLA:
                {
                    return "Motorola";
                }
                case AndroidVenderId.OPPO:
                {
                    return "Oppo";
                }
                case AndroidVenderId.SONY:
                {
                    return "Sony";
                }

                case AndroidVenderId.VIVO:
                {
                    return "Vivo";
                }
                case AndroidVenderId.XIAOMI:
                {
                    return "XiaoMi";
                }
                case AndroidVenderId.ONEPLUS:
                {
                    return "OnePlus";
                }
                case AndroidVenderId.MEIZU:
                case AndroidVenderId.MEIZU2:
                {
                    return "MEIZU";
                }
                case AndroidVenderId.LENOVO:
                {
                    return "Lenovo";
                }
                case AndroidVenderId.ASUS:
                {
                    return "Asus";
                }
            }


            return "";
    }

        /// <summary>
        /// Stops the connect and debug-listen loops and releases their token sources; GetInstance
        /// then builds a new service.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each source is cancelled before it is disposed, since Cancel on a disposed
                // source throws ObjectDisposedException; for that reason a second Dispose call
                // throws too.
                m_connectDeviceTaskCTS.Cancel();
                m_debugListenTaskCTS.Cancel();
                m_authorTaskCTS.Cancel();
                m_connectDeviceTaskCTS.Dispose();
                m_debugListenTaskCTS.Dispose();
                m_authorTaskCTS.Dispose();
                // Clears the shared instance only while it still refers to this object, so
                // disposing a service already replaced by a newer construction leaves the newer
                // one in place.
                Interlocked.CompareExchange(ref m_instance, null, this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }

}
