using System;
using System.Threading;
using System.Threading.Tasks;

namespace DeviceService
{
    public partial class DeviceServiceAndroid
    {
        /// <summary>
        /// The connect and debug-listen threads decide and report one at a time, so a phone that
        /// turns USB debugging off is not reported as gone after it was reported as such.
        /// </summary>
        private readonly object m_reportLock = new object();

        /// <summary>
        /// Every 100 ms asks the native layer for a phone that adb or fastboot can talk to and
        /// reports each change: NORMAL, FASTBOOT or NO_CONNECT directly; UNAUTHORIZED through
        /// IsAuthorizationThread, which turns it into NORMAL once the phone allows debugging.
        /// </summary>
        private unsafe void ConnectDeviceThread(object param)
        {
            m_deviceStatus = (int)DeviceState.ENUM_DEVICE_STATE_NONE;
            while (!m_connectDeviceTaskCTS.IsCancellationRequested)
            {
                lock (m_reportLock)
                {
                    void* deviceHandle;
                    AnDevice* device;
                    __AndBaseInfo* baseInfo;
                    // The native layer answers with the DeviceState number of the phone's state.
                    int status = Module1.AnConnectDevice(&deviceHandle, &device, &baseInfo);
                    if (status != m_deviceStatus)
                    {
                        // The last device is kept when the phone goes, since IsAuthorizationThread
                        // may still read its base info.
                        if (status != (int)DeviceState.ENUM_DEVICR_STATE_NO_CONNECT)
                        {
                            m_deviceHandle = deviceHandle;
                            m_Andevice = device;
                            m_androidBaseInfo = baseInfo;
                        }
                        m_deviceStatus = status;
                        m_isConnected = status == (int)DeviceState.ENUM_DEVICE_STATE_NORMAL
                            || status == (int)DeviceState.ENUM_DEVICR_STATE_UNAUTHORIZED;
                        if (status == (int)DeviceState.ENUM_DEVICR_STATE_UNAUTHORIZED)
                        {
                            Task.Factory.StartNew(IsAuthorizationThread, null, m_authorTaskCTS.Token);
                            DetectAuthorization();
                        }
                        else
                        {
                            AndroidModeChangedArgs arg = new AndroidModeChangedArgs();
                            arg.Mode = status;
                            GetInstance().OnDeviceModeChanged(this, arg);
                        }
                    }
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Every 100 ms, while no phone is connected, looks for an Android phone on USB with USB
        /// debugging off: reports DEBUGING_NOT_OPEN with the brand from its vendor id, again while
        /// another state was reported after it, and NO_CONNECT when it goes.
        /// </summary>
        private unsafe void DebugingModeListenThread(object param)
        {
            bool bDebugOff = false;
            while (!m_debugListenTaskCTS.IsCancellationRequested)
            {
                lock (m_reportLock)
                {
                    AndroidVenderId vid = 0;
                    bool bFound = m_deviceStatus == (int)DeviceState.ENUM_DEVICR_STATE_NO_CONNECT
                        && Module1.AnFindDebugOffDevice(&vid);
                    if (bFound != bDebugOff
                        || (bFound && m_currentMode != DeviceState.ENUM_DEVICR_STATE_DEBUGING_NOT_OPEN))
                    {
                        bDebugOff = bFound;
                        AndroidModeChangedArgs arg = new AndroidModeChangedArgs();
                        if (bFound)
                        {
                            // Only the brand is known; nothing of the phone plugged in before stays.
                            m_currentDeviceInfo = new DeviceInfoWrapper { Manufacture = GetBrandByVid(vid) };
                            arg.Mode = DeviceState.ENUM_DEVICR_STATE_DEBUGING_NOT_OPEN;
                            GetInstance().OnDeviceModeChanged(this, arg);
                        }
                        else if (m_deviceStatus == (int)DeviceState.ENUM_DEVICR_STATE_NO_CONNECT)
                        {
                            arg.Mode = DeviceState.ENUM_DEVICR_STATE_NO_CONNECT;
                            GetInstance().OnDeviceModeChanged(this, arg);
                        }
                    }
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Installs the helper APK on a phone that allows debugging, reporting the progress (0-100)
        /// every 100 ms; IsInstallApk is true once it reaches 100.
        /// </summary>
        private unsafe void InstallApkThread(object param)
        {
            m_isInstallApk = false;
            AnDevice* device = m_Andevice;
            if (!m_isConnected || !Module1.AnInstallApk(device))
            {
                return;
            }
            int progress;
            // A negative progress means the install broke off.
            while ((progress = Module1.AnGetInstallApkProgress(device)) >= 0)
            {
                OnInstallApkProgressChanged(progress);
                if (progress >= 100)
                {
                    m_isInstallApk = true;
                    return;
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Refreshes m_currentDeviceInfo from the base info of a phone that adb or fastboot talks
        /// to; otherwise the details stay, so the brand of a phone with USB debugging off is kept.
        /// </summary>
        private unsafe void GetDeviceInfo()
        {
            _deviceInfoMutex.WaitOne();
            __AndBaseInfo* baseInfo = m_androidBaseInfo;
            if (null != baseInfo && m_deviceStatus != (int)DeviceState.ENUM_DEVICR_STATE_NO_CONNECT)
            {
                m_currentDeviceInfo.Manufacture = StringConverter.ToCSharpString(&baseInfo->m_manufacturer, 65001);
                m_currentDeviceInfo.ProductModel = StringConverter.ToCSharpString(&baseInfo->m_productModel, 65001);
                m_currentDeviceInfo.SysVersion = StringConverter.ToCSharpString(&baseInfo->m_sysVersion, 65001);
                m_currentDeviceInfo.SerialNumber = StringConverter.ToCSharpString(&baseInfo->m_serialNumber, 65001);
            }
            _deviceInfoMutex.ReleaseMutex();
        }
    }
}
