/*
 * Checks that DeviceServiceAndroid and RepairMode pass on the same report at most three times in a
 * row, and that a different value starts the count again. Reports are fed straight into
 * OnDeviceModeChanged and OnRepairSystemEvent, with no phone involved.
 */
using System.Collections.Generic;
using DeviceService;
using RepairService;
using Xunit;

namespace Security.Tests.Core
{
    public class DeviceModeReportTests
    {
        [Fact]
        public void OnDeviceModeChangedRaisesARepeatedModeAtMostThreeTimesInARow()
        {
            var service = new DeviceServiceAndroid();
            // A second service takes the singleton, so threads that other tests started report there.
            new DeviceServiceAndroid();
            var raised = new List<DeviceState>();
            service.DeviceModeChangedEvent += (sender, e) => raised.Add((DeviceState)e.DeviceMode);
            // Five Normal reports in a row; only the first three are passed on.
            for (int n = 0; n < 5; n++) {
                service.OnDeviceModeChanged(this, new AndroidModeChangedArgs { Mode = DeviceState.Normal });
            }
            // The native layer reports plain numbers: 6 is FASTBOOT.
            service.OnDeviceModeChanged(this, new AndroidModeChangedArgs { Mode = 6 });
            service.OnDeviceModeChanged(this, new AndroidModeChangedArgs { Mode = DeviceState.Normal });
            // Trace: Normal three times (the fourth and fifth are dropped), then FASTBOOT, which
            // breaks the run, so the last Normal passes.
            Assert.Equal(new[] { DeviceState.Normal, DeviceState.Normal, DeviceState.Normal, DeviceState.FASTBOOT, DeviceState.Normal }, raised);
        }

        [Fact]
        public void OnRepairSystemEventRaisesARepeatedStateAtMostThreeTimesInARow()
        {
            var repair = new RepairMode();
            // As above, a second RepairMode takes the singleton away from the one under test.
            new RepairMode();
            var raised = new List<int>();
            repair.RepairSystemEvent += (sender, e) => raised.Add(e.repairState);
            foreach (int state in new[] { 1, 1, 1, 1, -3, 1 }) {
                repair.OnRepairSystemEvent(this, new RepairModeChangedEventArg { repairState = state });
            }
            // Four 1s give three; -3 breaks the run, so the last 1 is raised again.
            Assert.Equal(new[] { 1, 1, 1, -3, 1 }, raised);
        }
    }
}
