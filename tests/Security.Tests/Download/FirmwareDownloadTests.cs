/*
 * Reproduces the firmware download that the repair download page performs, using
 * RepairDownloadViewModel, Command.GetLatestFirmware and the static Web downloader against a local
 * StandInServer. The constructor puts a device on the locator's selected-device view model and
 * activates the view model. It then looks up the firmware by the model and CSC the view model
 * exposes; the package sits in a folder named after those two values. Web.OnProgress and
 * Web.OnSpeed are static, so Dispose clears them before the next test.
 */
using DownloadDemo.Helper;
using ReibootForAndroid.Database;
using ReibootForAndroid.ViewModel;
using Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Security.Tests.Download
{
    /// <summary>
    /// The firmware download as RepairDownloadView runs it (the page itself names WPF types): the
    /// view model follows the chosen device, the firmware service names the file, Web downloads it.
    /// </summary>
    public class FirmwareDownloadTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "fwtest-" + Guid.NewGuid().ToString("N"));
        private readonly StandInServer _server = new StandInServer(TextWriter.Null);
        private readonly string _url;
        private readonly RepairDownloadViewModel _vm = new RepairDownloadViewModel();
        private readonly Action<int> _onProgress;

        public FirmwareDownloadTests()
        {
            string folder = Path.Combine(_dir, "firmware", "SM-G950F", "XEF");
            Directory.CreateDirectory(folder);
            // 3 MiB of bytes from a Random seeded with 1 are identical on every run.
            var package = new byte[3 * 1024 * 1024];
            new Random(1).NextBytes(package);
            File.WriteAllBytes(Path.Combine(folder, "G950FXXU1CRAP.zip"), package);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server.Start(port, _dir);
            _url = "http://127.0.0.1:" + port;

            ViewModelLocator.GetInstance().RepairSelectedViewModel.DeviceInfo = new DeviceInfoDB
            {
                manufacturer = "samsung", device_name = "Galaxy S8", model = "SM-G950F", contry = "France", carrier = "Orange", csc = "XEF"
            };
            _vm.OnActive();
            // The handler present after OnActive is kept so that each test can wrap it while the
            // view model still receives every percentage.
            _onProgress = Web.OnProgress;
            // What the page does before it downloads.
            _vm.FW = Command.GetLatestFirmware(_url, _vm.DeviceModel, _vm.DeviceCsc);
            _vm.FirmwareFullPath = Path.Combine(_dir, _vm.FW.Filename);
            // FW.Size is in bytes, so dividing twice by 1024 turns the 3,145,728-byte package into
            // 3.0 MB.
            _vm.DownloadprocessTotleSize = _vm.FW.Size / 1024d / 1024d;
        }

        public void Dispose()
        {
            Web.OnProgress = null;
            Web.OnSpeed = null;
            _server.Stop();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void ViewModelShowsProgressOnItsBarSizeAndSpeedOfTheDownload()
        {
            var bar = new List<double>();
            _vm.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "DownloadProgressValue")
                {
                    bar.Add(_vm.DownloadProgressValue);
                }
            };
            // Web reports the speed once a second: a pause half-way makes the download last that long.
            bool paused = false;
            Web.OnProgress = percent =>
            {
                _onProgress(percent);
                if (percent >= 50 && !paused)
                {
                    paused = true;
                    System.Threading.Thread.Sleep(1100);
                }
            };

            Assert.True(Web.Download(_vm.FW.DownloadUrl, _vm.FirmwareFullPath));

            Assert.True(Utility.CRCCheck(_vm.FirmwareFullPath, _vm.FW.CRC));
            // The bar must have changed more than ten times, stayed between 5 and 100, never moved
            // backwards and ended at 100.
            Assert.True(bar.Count > 10);
            Assert.All(bar, value => Assert.InRange(value, 5d, 100d));
            Assert.Equal(bar.OrderBy(value => value), bar);
            Assert.Equal(100d, _vm.DownloadProgressValue);
            // The processed size must reach the total to nine decimals, and the speed text must
            // read like "2.5 MB/s".
            Assert.Equal(_vm.DownloadprocessTotleSize, _vm.DownloadProcessSize, 9);
            Assert.Equal(_vm.FW.Size, new FileInfo(_vm.FirmwareFullPath).Length);
            Assert.Matches(@"^\d+([.,]\d+)? (KB|MB|GB)/s$", _vm.DownloadSpeed);
        }

        [Fact]
        public void StopDownloadCommandEndsTheDownloadAndDropsThePartialFile()
        {
            Web.OnProgress = percent =>
            {
                _onProgress(percent);
                // Checking IsDownloading runs the stop command only once, from inside Web's own
                // progress callback.
                if (percent >= 20 && _vm.IsDownloading)
                {
                    _vm.StopDownloadCommand.Execute(null);
                }
            };

            // Stopping makes Download return false, clears IsDownloading, deletes the partial file
            // and leaves the bar between 5 and 99.
            Assert.False(Web.Download(_vm.FW.DownloadUrl, _vm.FirmwareFullPath));

            Assert.False(_vm.IsDownloading);
            Assert.False(File.Exists(_vm.FirmwareFullPath));
            Assert.InRange(_vm.DownloadProgressValue, 5d, 99d);
        }
    }
}
