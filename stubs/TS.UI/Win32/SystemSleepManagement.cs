// Stand-in for the vendor UI library's sleep control (TS.UI.Win32.SystemSleepManagement): keeps the
// computer (and, if asked, the display) awake through the Windows power API, and restores it.
using System.Runtime.InteropServices;

namespace TS.UI.Win32
{
    public static class SystemSleepManagement
    {
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;
        private const uint ES_CONTINUOUS = 0x80000000;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void PreventSleep(bool includeDisplay)
        {
            SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | (includeDisplay ? ES_DISPLAY_REQUIRED : 0));
        }

        public static void ResotreSleep()
        {
            SetThreadExecutionState(ES_CONTINUOUS);
        }
    }
}
