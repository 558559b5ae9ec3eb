/*
 * Checks that the two factories build instances from type-name strings, and that the base device
 * service reports connects and disconnects through its events and its handle. The extern alias
 * reaches the DeviceServiceBase assembly, so its DeviceService namespace (aliased as Base) can be
 * used beside the DeviceService namespace from the default references.
 */
extern alias DeviceServiceBase;
using DeviceService;
using RepairService;
using Xunit;
using Base = DeviceServiceBase::DeviceService;

namespace Security.Tests.Core
{
    public class FactoryTests
    {
        [Theory]
        [InlineData("DeviceService.DeviceServiceAndroid", true)]
        [InlineData("DeviceService.DeviceServiceIos", false)]
        public void DeviceServiceFactoryCreatesByName(string name, bool known)
        {
            // Only the Android name has to give a DeviceServiceAndroid; the Ios case passes with
            // any other result, null included.
            Assert.Equal(known, new DeviceServiceFactory().GetInstance(name) is DeviceServiceAndroid);
        }

        [Theory]
        [InlineData("RepairService.RepairMode", true)]
        [InlineData("RepairService.RepairSystem, DeviceServiceBase", true)]
        [InlineData("RepairService.RepairIos", false)]
        public void RepairSystemFactoryCreatesByName(string name, bool known)
        {
            // The second case is an assembly-qualified name, so the lookup must also reach types
            // in the DeviceServiceBase assembly.
            Assert.Equal(known, new RepairSystemFactory().GetInstance(name) != null);
        }

        [Fact]
        public void DeviceServiceBaseRaisesConnectAndDisconnect()
        {
            var service = new Base.DeviceService();
            Base.DeviceContent connected = null, disconnected = null;
            service.DeviceConnectedEvent += content => connected = content;
            service.DeviceDisconnectedEvent += content => disconnected = content;
            var phone = new Base.DeviceContent { DeviceHandle = 7, State = Base.DEVICE_STATE.STATE_NORMAL };
            service.Connected(phone);
            Assert.Same(phone, connected);
            Assert.Equal(7, service.CurrentDeviceHandle);
            // Disconnected takes no argument, yet its event must hand back the content given to
            // Connected, and the handle must fall back to -1.
            service.Disconnected();
            Assert.Same(phone, disconnected);
            Assert.Equal(-1, service.CurrentDeviceHandle);
        }
    }
}
