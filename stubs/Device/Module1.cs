// Stand-in for the native (C++/CLI) device layer under the repair service (RepairService) and the Android
// device service (DeviceService): the global functions that they call as Module1, the native
// structs and enums they pass, and the MSVC std::wstring / std::string layouts that StringConverter
// reads. It drives no adb, fastboot, USB or repair engine: it answers from the one simulated phone
// (SimulatedPhone).
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

/// <summary>
/// Native repair status; the same numbers as RepairService.RepairDeviceState.
/// </summary>
public enum _RepairSamSungState
{
    REPAIRSTATE_UNKNOWN = -4,
    REPAIRSTATE_SUCCESS = -3,
    REPAIRSTATE_FAIL = -2,
    REPAIRSTATE_REPAIRING = -1,
}

/// <summary>
/// USB vendor ids of Android phone makers.
/// </summary>
public enum AndroidVenderId
{
    GOOGLE = 0x18D1,
    SAMSUNG = 0x04E8,
    HUAWEI = 0x12D1,
    HTC = 0x0BB4,
    LG = 0x1004,
    MOTOROLA = 0x22B8,
    OPPO = 0x22D9,
    SONY = 0x0FCE,
    VIVO = 0x2D95,
    XIAOMI = 0x2717,
    ONEPLUS = 0x2A70,
    MEIZU = 0x2A45,
    // MediaTek's id, under which Meizu's MediaTek phones enumerate.
    MEIZU2 = 0x0E8D,
    LENOVO = 0x17EF,
    ASUS = 0x0B05,
}

/// <summary>
/// Base information of the attached phone: its properties as std::string (UTF-8) and whether it
/// allows USB debugging for this computer.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct __AndBaseInfo
{
    public std.@string m_manufacturer;
    public std.@string m_productModel;
    public std.@string m_sysVersion;
    public std.@string m_serialNumber;
    public int m_debugEnableModeAuthentication;
}

/// <summary>
/// The native device object; it keeps when an APK install started.
/// </summary>
public struct AnDevice
{
    public long m_installStartTick;
}

// The two MSVC string types, under their C++ names.
#pragma warning disable CS8981
namespace std
{
    /// <summary>
    /// std::wstring: a 16-byte inline buffer or a heap pointer, the size at +16, the capacity at
    /// +20; the text is inline while the capacity is below 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct wstring
    {
        public fixed char _Buf[8];
        public uint _Mysize;
        public uint _Myres;
    }

    /// <summary>
    /// std::string: the same layout in bytes; the text is inline while the capacity is below 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct @string
    {
        public fixed byte _Buf[16];
        public uint _Mysize;
        public uint _Myres;
    }
}
#pragma warning restore CS8981

public static unsafe class Module1
{
    // The status numbers of DeviceService.DeviceState that AnConnectDevice returns.
    private const int DEVICE_NORMAL = 0;
    private const int DEVICE_NO_CONNECT = 1;
    private const int DEVICE_UNAUTHORIZED = 5;
    private const int DEVICE_FASTBOOT = 6;
    private const int INSTALL_APK_MS = 1000;

    // One phone, so one device object and one base info, kept for the life of the process.
    internal static readonly __AndBaseInfo* BaseInfo = (__AndBaseInfo*)NativeMemory.AllocZeroed((nuint)sizeof(__AndBaseInfo));
    private static readonly AnDevice* s_device = (AnDevice*)NativeMemory.AllocZeroed((nuint)sizeof(AnDevice));
    private static bool s_repairInit;

    /// <summary>
    /// Starts the repair engine afresh: no repair has run on it yet.
    /// </summary>
    public static bool initRepair(bool bShowWindow)
    {
        lock (SimulatedPhone.Lock) {
            s_repairInit = true;
            SimulatedPhone.RepairState = _RepairSamSungState.REPAIRSTATE_UNKNOWN;
        }
        return true;
    }

    public static void Sleep(int ms)
    {
        Thread.Sleep(ms);
    }

    /// <summary>
    /// Flashes the unpacked firmware in firmwareDir onto the one phone in download mode; false when
    /// the engine is not started or no phone is in download mode, and the status is then FAIL. The
    /// status is SUCCESS while the flash runs, FAIL when the folder is missing or empty.
    /// </summary>
    public static bool StartRepair(char* firmwareDir, bool bShowWindow)
    {
        string dir = new string(firmwareDir);
        lock (SimulatedPhone.Lock) {
            if (!s_repairInit || SimulatedPhone.Mode != PhoneMode.Download) {
                SimulatedPhone.RepairState = _RepairSamSungState.REPAIRSTATE_FAIL;
                return false;
            }
            bool hasFirmware = Directory.Exists(dir) && Directory.EnumerateFileSystemEntries(dir).Any();
            SimulatedPhone.StartFlash(hasFirmware);
        }
        return true;
    }

    public static _RepairSamSungState GetRepairStatic()
    {
        lock (SimulatedPhone.Lock) {
            return SimulatedPhone.RepairState;
        }
    }

    public static int GetRepairProgress()
    {
        lock (SimulatedPhone.Lock) {
            return SimulatedPhone.RepairState == _RepairSamSungState.REPAIRSTATE_SUCCESS ? SimulatedPhone.FlashProgress : 0;
        }
    }

    public static int CheckDownloadingStaticCount()
    {
        return SimulatedPhone.Mode == PhoneMode.Download ? 1 : 0;
    }

    /// <summary>
    /// Reboots the phone from download mode into its system.
    /// </summary>
    public static bool ExitDownloadingMode()
    {
        lock (SimulatedPhone.Lock) {
            if (SimulatedPhone.Mode != PhoneMode.Download) {
                return false;
            }
            SimulatedPhone.Reboot();
        }
        return true;
    }

    /// <summary>
    /// Attaches the phone that adb or fastboot can talk to and returns its DeviceState number;
    /// NO_CONNECT (and no device) when there is none: no phone, USB debugging off, download mode.
    /// </summary>
    public static int AnConnectDevice(void** deviceHandle, AnDevice** device, __AndBaseInfo** baseInfo)
    {
        int status;
        switch (SimulatedPhone.Mode) {
            case PhoneMode.Adb: status = DEVICE_NORMAL; break;
            case PhoneMode.Unauthorised: status = DEVICE_UNAUTHORIZED; break;
            case PhoneMode.Fastboot: status = DEVICE_FASTBOOT; break;
            default: return DEVICE_NO_CONNECT;
        }
        *deviceHandle = s_device;
        *device = s_device;
        *baseInfo = BaseInfo;
        return status;
    }

    /// <summary>
    /// Finds an Android phone on USB that adb does not see because USB debugging is off, and gives
    /// its USB vendor id (0 for a maker the enum does not name).
    /// </summary>
    public static bool AnFindDebugOffDevice(AndroidVenderId* vid)
    {
        if (SimulatedPhone.Mode != PhoneMode.UsbDebugOff) {
            return false;
        }
        AndroidVenderId id;
        *vid = Enum.TryParse(SimulatedPhone.Brand, true, out id) ? id : 0;
        return true;
    }

    /// <summary>
    /// Shows the phone's "Allow USB debugging?" prompt again; 0 when it was shown.
    /// </summary>
    public static int AnAuthenticateShow(__AndBaseInfo* baseInfo)
    {
        return SimulatedPhone.Mode == PhoneMode.Unauthorised ? 0 : -1;
    }

    /// <summary>
    /// The simulated phone runs its stock system, which is not rooted.
    /// </summary>
    public static bool AnDeviceIsRoot(__AndBaseInfo* baseInfo)
    {
        return false;
    }

    /// <summary>
    /// Starts installing the helper APK; false unless the phone allows debugging.
    /// </summary>
    public static bool AnInstallApk(AnDevice* device)
    {
        if (SimulatedPhone.Mode != PhoneMode.Adb) {
            return false;
        }
        device->m_installStartTick = Environment.TickCount64;
        return true;
    }

    /// <summary>
    /// Install progress 0-100 (the install takes a second); -1 once the phone is no longer there.
    /// </summary>
    public static int AnGetInstallApkProgress(AnDevice* device)
    {
        if (SimulatedPhone.Mode != PhoneMode.Adb) {
            return -1;
        }
        return (int)Math.Min(100, (Environment.TickCount64 - device->m_installStartTick) * 100 / INSTALL_APK_MS);
    }
}
