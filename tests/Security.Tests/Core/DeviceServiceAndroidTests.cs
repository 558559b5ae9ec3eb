/*
 * Follows one DeviceServiceAndroid, connected in the class fixture, as SimulatedPhone is plugged
 * in, switched between modes and unplugged. The fixture records, under a lock, the mode,
 * information and time of each report. Settle then waits until the expected state has gone
 * unchanged for 300 ms, so a passing report between two modes cannot end a wait early. Each test
 * ends by unplugging and settling on NO_CONNECT, so the next one starts with no phone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DeviceService;
using Xunit;

namespace Security.Tests.Core
{
    /// <summary>
    /// One connected service follows the stand-in phone for every test here: its threads never stop
    /// and report to the service built last, so no test in this class builds another.
    /// </summary>
    public class DeviceServiceAndroidTests : IClassFixture<DeviceServiceAndroidTests.Connected>
    {
        public class Connected
        {
            public readonly DeviceServiceAndroid Service;
            /// <summary>
            /// Starts at NONE, so Settle cannot pass before the first report arrives.
            /// </summary>
            public DeviceState Last = DeviceState.ENUM_DEVICE_STATE_NONE;
            public DeviceInfoWrapper Info;
            /// <summary>
            /// Keeps every progress value in order; only the last one is checked.
            /// </summary>
            public readonly List<double> ApkProgress = new List<double>();
            /// <summary>
            /// Time of the last report in milliseconds from Environment.TickCount64, used to
            /// measure the quiet period.
            /// </summary>
            private long m_lastTick;

            public Connected()
            {
                // Mode None with empty fields, so the service starts with nothing attached.
                SimulatedPhone.Plug(PhoneMode.None, "", "", "", "");
                Service = new DeviceServiceAndroid();
                Service.DeviceModeChangedEvent += (sender, e) => {
                    // The same lock as in Settle, so mode, information and time are read as one
                    // set.
                    lock (this) {
                        Last = (DeviceState)e.DeviceMode;
                        Info = e.DeviceInfo;
                        m_lastTick = Environment.TickCount64;
                    }
                };
                Service.InstallApkProgressChangeEvent += (sender, e) => ApkProgress.Add(e.ProgressValue);
                // Connected only after both handlers are attached, so the first reports are
                // caught.
                Service.ConnectDevice();
            }

            /// <summary>
            /// Waits until the reports have settled (quiet for 300 ms) on the expected state.
            /// </summary>
            public void Settle(DeviceState expected)
            {
                Assert.True(Wait.Until(() => {
                    lock (this) {
                        // For example, with the last report at tick 1000 the wait passes from tick
                        // 1300 if the state matches; any new report starts the 300 ms again.
                        return Last == expected && Environment.TickCount64 - m_lastTick >= 300;
                    }
                }), "expected " + expected + ", last reported " + Last);
            }
        }

        private readonly Connected phone;

        public DeviceServiceAndroidTests(Connected phone)
        {
            this.phone = phone;
        }

        [Fact]
        public void FollowsPhoneThroughPlugInAuthorisationFastbootAndUnplug()
        {
            // The arguments are mode, manufacturer, model, system version and serial.
            SimulatedPhone.Plug(PhoneMode.Unauthorised, "samsung", "SM-G950F", "9", "R58M1234567ABCDEF");
            // The device information is checked only once the phone is in ADB mode.
            phone.Settle(DeviceState.NoAuthorised);
            SimulatedPhone.Mode = PhoneMode.Adb;
            phone.Settle(DeviceState.Normal);
            Assert.Equal("samsung", phone.Info.Manufacture);
            Assert.Equal("SM-G950F", phone.Info.ProductModel);
            Assert.Equal("9", phone.Info.SysVersion);
            Assert.Equal("R58M1234567ABCDEF", phone.Info.SerialNumber);
            SimulatedPhone.Mode = PhoneMode.Fastboot;
            phone.Settle(DeviceState.FASTBOOT);
            SimulatedPhone.Mode = PhoneMode.None;
            phone.Settle(DeviceState.NO_CONNECT);
        }

        [Fact]
        public void UsbDebuggingOffGivesOnlyTheBrandByVendorIdAndDownloadModeIsNoConnect()
        {
            SimulatedPhone.Plug(PhoneMode.Adb, "samsung", "SM-G950F", "9", "R58M1234567");
            phone.Settle(DeviceState.Normal);
            // Debugging turned off at the allow-debugging prompt: the gone report that follows
            // must not outlast the debugging-off one.
            SimulatedPhone.Mode = PhoneMode.Unauthorised;
            phone.Settle(DeviceState.NoAuthorised);
            SimulatedPhone.Plug(PhoneMode.UsbDebugOff, "xiaomi", "Mi 9", "10", "1a2b3c4d");
            phone.Settle(DeviceState.UsbDebugOff);
            // The brand comes from the USB vendor ID and is spelled "XiaoMi", not as the plugged
            // "xiaomi".
            Assert.Equal("XiaoMi", phone.Info.Manufacture);
            // Nothing of the phone before stays, and what is not known is empty, not null.
            Assert.Equal(("", "", ""), (phone.Info.ProductModel, phone.Info.SysVersion, phone.Info.SerialNumber));
            SimulatedPhone.Mode = PhoneMode.Download;
            // Download mode is reported as DOWNLOADING.
            phone.Settle(DeviceState.DOWNLOADING);
            SimulatedPhone.Mode = PhoneMode.None;
            phone.Settle(DeviceState.NO_CONNECT);
            // After unplugging, the brand is kept and the model stays empty.
            Assert.Equal(("XiaoMi", ""), (phone.Info.Manufacture, phone.Info.ProductModel));
        }

        [Fact]
        public void InstallApkReportsProgressToTheEnd()
        {
            SimulatedPhone.Plug(PhoneMode.Adb, "samsung", "SM-A505F", "11", "R58N7654321");
            phone.Settle(DeviceState.Normal);
            phone.Service.InstallApk();
            // Polls IsInstallApk until the install is done; the last progress reported must then
            // be exactly 100.
            Assert.True(Wait.Until(phone.Service.IsInstallApk));
            Assert.Equal(100, phone.ApkProgress[phone.ApkProgress.Count - 1]);
            SimulatedPhone.Mode = PhoneMode.None;
            phone.Settle(DeviceState.NO_CONNECT);
        }

        /// <summary>
        /// "7.1.2" reads as 7.1 and "Q.0" as 5.0; a Google phone is given the Xiaomi ROM type.
        /// Versions are compared to 3 decimal places.
        /// </summary>
        [Theory]
        [InlineData("samsung", "7.1.2", 7.1, tagAndroidRomType.TAG_ANDROID_ROM_TYPE_SAMSUNG)]
        [InlineData("Vivo", "10", 10.0, tagAndroidRomType.TAG_ANDROID_ROM_TYPE_VIVO)]
        [InlineData("Google", "Q.0", 5.0, tagAndroidRomType.TAG_ANDROID_ROM_TYPE_XIAOMI)]
        public void SysVersionAndRomTypeComeFromTheAttachedPhone(string brand, string version, double sysVersion, tagAndroidRomType romType)
        {
            // A comma decimal separator must not change how the version reads.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            SimulatedPhone.Plug(PhoneMode.Adb, brand, "M1", version, "S1");
            phone.Settle(DeviceState.Normal);
            Assert.Equal(sysVersion, phone.Service.GetAndroidSysVersion(), 3);
            Assert.Equal(romType, phone.Service.GetAndroidRomType());
            SimulatedPhone.Mode = PhoneMode.None;
            phone.Settle(DeviceState.NO_CONNECT);
        }
    }
}
