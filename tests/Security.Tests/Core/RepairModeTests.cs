/*
 * Drives RepairMode against SimulatedPhone, whose static Plug, Mode and FlashMilliseconds settings
 * decide what the repair sees. The first test follows a phone in download mode through detection,
 * flashing, success and reboot. The second checks that the repair fails on a missing firmware
 * folder and when the phone leaves download mode mid-flash. Events are raised off the test thread,
 * so they are gathered in concurrent queues that Wait.Until polls.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using RepairService;
using Xunit;

namespace Security.Tests.Core
{
    public class RepairModeTests
    {
        private const int SUCCESS = (int)RepairDeviceState.REPAIRSTATE_SUCCESS;
        private const int FAIL = (int)RepairDeviceState.REPAIRSTATE_FAIL;

        private static string FirmwareDir()
        {
            string dir = Directory.CreateTempSubdirectory("firmware").FullName;
            File.WriteAllText(Path.Combine(dir, "system.img"), "image");
            return dir;
        }

        [Fact]
        public void RepairInDownloadModeReachesSuccessBeforeThePhoneReboots()
        {
            // 400 ms of flashing leaves room for the 20 ms polls below to see progress between 1
            // and 100.
            SimulatedPhone.FlashMilliseconds = 400;
            SimulatedPhone.Plug(PhoneMode.Download, "samsung", "SM-G950F", "9", "R58M1234567");
            var repair = new RepairMode();
            var raised = new ConcurrentQueue<(int state, int count)>();
            // Each event is stored with the download-mode count read at that moment, so the test
            // can see the count was 1 when success was raised.
            repair.RepairSystemEvent += (sender, e) => raised.Enqueue((e.repairState, repair.GetDownloadingModeCount()));
            repair.StartCheckDownloading();
            Assert.True(Wait.Until(() => raised.Any(r => r.state == (int)RepairDeviceState.IN_DOWNLOAD_MODE)));

            Assert.True(repair.InitRepairDevice(false));
            Assert.True(repair.StartRepairDevice(FirmwareDir(), false));
            repair.StartCheckRepairFinish();
            bool flashing = false;
            Assert.True(Wait.Until(() => {
                int progress = repair.GetRepairingProgress();
                flashing |= 0 < progress && progress <= 100;
                return raised.Any(r => r.state == SUCCESS);
            }));
            Assert.True(flashing);
            Assert.Equal(1, raised.First(r => r.state == SUCCESS).count);
            // Then the phone reboots out of download mode.
            Assert.True(Wait.Until(() => raised.Any(r => r.state == 0)));
            repair.StopCheckDownloading();
        }

        [Fact]
        public void RepairFailsOnMissingFirmwareOrLeavingDownloadModeAndTheCheckStartsAgain()
        {
            SimulatedPhone.Plug(PhoneMode.Download, "samsung", "SM-G950F", "9", "R58M1234567");
            var repair = new RepairMode();
            var raised = new ConcurrentQueue<int>();
            repair.RepairSystemEvent += (sender, e) => raised.Enqueue(e.repairState);
            Assert.True(repair.InitRepairDevice(false));
            // -2 is the progress read after InitRepairDevice and before any repair starts. The -20
            // below is the value left after the missing-firmware failure.
            Assert.Equal(-2, repair.GetRepairingProgress());

            // StartRepairDevice still returns true for a folder that does not exist; the failure
            // arrives only through the event.
            Assert.True(repair.StartRepairDevice(Path.Combine(Path.GetTempPath(), "no-firmware-here"), false));
            repair.StartCheckRepairFinish();
            Assert.True(Wait.Until(() => raised.Contains(FAIL)));
            Assert.Equal(-20, repair.GetRepairingProgress());

            SimulatedPhone.FlashMilliseconds = 5000;
            Assert.True(repair.StartRepairDevice(FirmwareDir(), false));
            // Clearing the queue before the new check keeps the FAIL from the first run from
            // satisfying the wait.
            raised.Clear();
            repair.StartCheckRepairFinish();
            // Unplugging during the 5000 ms flash must end the repair with FAIL, and
            // StartRepairDevice then refuses to start.
            SimulatedPhone.Mode = PhoneMode.None;
            Assert.True(Wait.Until(() => raised.Contains(FAIL)));
            Assert.False(repair.StartRepairDevice(FirmwareDir(), false));
        }
    }
}
