/*
 * Drives DeviceManager and RepairManager with SimulatedPhone. The services report from their own
 * poll threads, so each step polls with Wait.Until, and events are collected in thread-safe
 * queues. The first test follows CurrentDevice as the phone goes from ADB to Fastboot to
 * unplugged. The second runs the download-mode check, a repair to success and then a refused
 * start. Each test removes its handler and unplugs the phone in finally, so the next test starts
 * with no phone.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using DeviceService;
using ReibootForAndroid.Manager;
using RepairService;
using Security.Tests.Core;
using Xunit;

namespace Security.Tests.App
{
    /// <summary>
    /// The program's managers over the device and repair services, as the pages use them. The
    /// services' poll threads report to their singletons, which other tests replace, so these tests
    /// go through the managers' GetInstance, which follows them.
    /// </summary>
    public class ManagerTests
    {
        [Fact]
        public void CurrentDeviceFollowsThePhoneThroughNormalFastbootAndUnplug()
        {
            // The arguments are mode, manufacturer, model, system version and serial, which the
            // services report back as the device's information.
            SimulatedPhone.Plug(PhoneMode.Adb, "samsung", "SM-G950F", "9", "R58M1234567");
            // The handler runs on a service thread while the test reads, hence a concurrent queue.
            var reported = new ConcurrentQueue<DeviceState>();
            DeviceChangeEventHandler handler = (sender, e) => reported.Enqueue(e.State);
            DeviceManager.GetInstance().DeviceModePropertyChanged += handler;
            try {
                // GetInstance is called on every poll, so the wait follows whichever service the
                // singleton now holds.
                Assert.True(Wait.Until(() => DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Normal));
                AndroidDevice device = DeviceManager.GetInstance().CurrentDevice;
                // The serial can arrive after the Normal state, so it is waited for on its own.
                Assert.True(Wait.Until(() => device.ECID == "R58M1234567"));
                Assert.Equal("samsung", device.Info.Manufacture);

                SimulatedPhone.Mode = PhoneMode.Fastboot;
                Assert.True(Wait.Until(() => DeviceManager.GetInstance().CurrentDevice.State == DeviceState.Fastboot));
                SimulatedPhone.Mode = PhoneMode.None;
                Assert.True(Wait.Until(() => DeviceManager.GetInstance().CurrentDevice.State == DeviceState.NO_CONNECT));
                // Only checks that Fastboot was reported at some point; order and count are left
                // open, as a state can be reported more than once.
                Assert.Contains(DeviceState.Fastboot, reported);
            } finally {
                DeviceManager.GetInstance().DeviceModePropertyChanged -= handler;
                SimulatedPhone.Mode = PhoneMode.None;
            }
        }

        [Fact]
        public void RepairManagerForwardsDownloadModeCountAndRepairProgressToSuccessThenARefusedStartAsFailure()
        {
            // A longer flash gives the progress poll below time to see values between 0 and 100.
            SimulatedPhone.FlashMilliseconds = 400;
            SimulatedPhone.Plug(PhoneMode.Download, "samsung", "SM-G950F", "9", "R58M1234567");
            // A stopped download check cannot start again, so the test starts from a fresh service.
            new RepairMode();
            RepairManager manager = RepairManager.GetInstance();
            var reported = new ConcurrentQueue<RepairDeviceState>();
            RepairChangeEventHandler handler = (sender, e) => reported.Enqueue(e.StateInfo.State);
            manager.RepairModePropertyChanged += handler;
            try {
                manager.StartCheckDownloading();
                Assert.True(Wait.Until(() => reported.Contains(RepairDeviceState.IN_DOWNLOAD_MODE)));
                // Exactly one phone is plugged, and it is in download mode, so the count is 1.
                Assert.Equal(1, manager.GetDownloadingModeCount());

                string firmware = Directory.CreateTempSubdirectory("firmware").FullName;
                // The repair gets a folder holding one image file.
                File.WriteAllText(Path.Combine(firmware, "system.img"), "image");
                // Both the init and the start must succeed before the finish check is started.
                Assert.True(manager.InitRepairDevice(false));
                Assert.True(manager.StartRepairDevice(firmware, false));
                manager.StartCheckRepairFinish();
                bool progressed = false;
                Assert.True(Wait.Until(() => {
                    int progress = RepairManager.GetInstance().GetRepairingProgress();
                    // The flag is ORed over every poll, so one reading in the range 1 to 100 is
                    // enough; a 0 or a value over 100 does not count.
                    progressed |= 0 < progress && progress <= 100;
                    return reported.Contains(RepairModeState.REPAIR_SUCCESS);
                }));
                Assert.True(progressed);

                // Once the phone has left download mode a new start is refused, and the check
                // then reports a failure, not the last repair's success.
                SimulatedPhone.Mode = PhoneMode.Adb;
                // Emptied so that the first repair's success cannot satisfy the checks that
                // follow.
                reported.Clear();
                Assert.False(manager.StartRepairDevice(firmware, false));
                manager.StartCheckRepairFinish();
                Assert.True(Wait.Until(() => reported.Contains(RepairModeState.REPAIR_FAIL)));
                Assert.DoesNotContain(RepairModeState.REPAIR_SUCCESS, reported);
            } finally {
                manager.RepairModePropertyChanged -= handler;
                // Stops the download check on whichever RepairMode the singleton holds now.
                RepairMode.GetInstance().StopCheckDownloading();
                SimulatedPhone.Mode = PhoneMode.None;
            }
        }
    }
}
