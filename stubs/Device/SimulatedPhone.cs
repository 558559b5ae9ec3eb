// Stand-in for the one Android phone on the USB cable that the native device layer (Module1) sees.
// A caller (a test, an example) plugs it in with its identity and changes its mode as the phone's
// user, a reboot or the cable would; Module1 answers every device and repair call from this state.
using System;
using System.Text;

/// <summary>
/// What the computer sees of the phone.
/// </summary>
public enum PhoneMode
{
    None,
    Adb,
    Unauthorised,
    UsbDebugOff,
    Fastboot,
    Download,
}

public static unsafe class SimulatedPhone
{
    // A finished flash reboots the phone this long after its end, so a finish check sees the end
    // while the phone is still in download mode.
    private const int REBOOT_AFTER_FLASH_MS = 1000;

    internal static readonly object Lock = new object();
    private static PhoneMode s_mode;
    // What the phone shows when it boots its system.
    private static PhoneMode s_system = PhoneMode.Adb;
    private static long s_flashStartTick;
    private static bool s_rebootPending;

    internal static _RepairSamSungState RepairState = _RepairSamSungState.REPAIRSTATE_UNKNOWN;

    public static string Brand { get; private set; } = "";
    public static string Model { get; private set; } = "";
    public static string AndroidVersion { get; private set; } = "";
    public static string SerialNumber { get; private set; } = "";

    /// <summary>
    /// How long a firmware flash takes.
    /// </summary>
    public static int FlashMilliseconds { get; set; } = 20000;

    /// <summary>
    /// Connects a phone with this identity in the given mode (PhoneMode.None: known but unplugged).
    /// </summary>
    public static void Plug(PhoneMode mode, string brand, string model, string androidVersion, string serialNumber)
    {
        lock (Lock) {
            Brand = brand;
            Model = model;
            AndroidVersion = androidVersion;
            SerialNumber = serialNumber;
            Assign(&Module1.BaseInfo->m_manufacturer, brand);
            Assign(&Module1.BaseInfo->m_productModel, model);
            Assign(&Module1.BaseInfo->m_sysVersion, androidVersion);
            Assign(&Module1.BaseInfo->m_serialNumber, serialNumber);
            Mode = mode;
        }
    }

    /// <summary>
    /// The phone's mode; leaving download mode before a flash has ended makes the repair fail.
    /// </summary>
    public static PhoneMode Mode
    {
        get {
            lock (Lock) {
                if (s_rebootPending && Environment.TickCount64 - s_flashStartTick >= FlashMilliseconds + REBOOT_AFTER_FLASH_MS) {
                    Reboot();
                }
                return s_mode;
            }
        }
        set {
            lock (Lock) {
                if (s_mode == PhoneMode.Download && value != PhoneMode.Download) {
                    if (RepairState == _RepairSamSungState.REPAIRSTATE_SUCCESS && FlashProgress < 100) {
                        RepairState = _RepairSamSungState.REPAIRSTATE_FAIL;
                    }
                    s_rebootPending = false;
                }
                if (value == PhoneMode.Adb || value == PhoneMode.Unauthorised || value == PhoneMode.UsbDebugOff) {
                    s_system = value;
                }
                s_mode = value;
                Module1.BaseInfo->m_debugEnableModeAuthentication = value == PhoneMode.Adb ? 1 : 0;
            }
        }
    }

    internal static int FlashProgress
    {
        get { return (int)Math.Min(100, (Environment.TickCount64 - s_flashStartTick) * 100 / Math.Max(1, FlashMilliseconds)); }
    }

    internal static void StartFlash(bool hasFirmware)
    {
        s_flashStartTick = Environment.TickCount64;
        RepairState = hasFirmware ? _RepairSamSungState.REPAIRSTATE_SUCCESS : _RepairSamSungState.REPAIRSTATE_FAIL;
        s_rebootPending = hasFirmware;
    }

    internal static void Reboot()
    {
        Mode = s_system;
    }

    // Writes text into a std::string as StringConverter reads it: inline below 16 bytes, else in a
    // heap buffer (a replaced buffer is not freed, since another thread may still be reading it).
    private static void Assign(std.@string* s, string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
        byte* buffer = (byte*)s;
        uint capacity = 15;
        if (bytes.Length > 15) {
            buffer = (byte*)System.Runtime.InteropServices.NativeMemory.Alloc((nuint)bytes.Length + 1);
            capacity = (uint)bytes.Length;
        }
        for (int n = 0; n < bytes.Length; n++) {
            buffer[n] = bytes[n];
        }
        buffer[bytes.Length] = 0;
        if (buffer != (byte*)s) {
            *(byte**)s = buffer;
        }
        s->_Mysize = (uint)bytes.Length;
        s->_Myres = capacity;
    }
}
