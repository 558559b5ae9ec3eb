/*
 * Checks the device picker's view model and DBAccessor against the shipped repair_device.db, then
 * CommonHelper's path splitting. The first test points the current directory and TEMP into a fresh
 * temporary folder and copies the database there. It then walks the picker from manufacturer to
 * model, model code, country and carrier, and puts both settings back in finally. The theory
 * checks the directory, extension and file name of three paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ReibootForAndroid.Database;
using ReibootForAndroid.Helper;
using ReibootForAndroid.ViewModel;
using Xunit;

namespace Security.Tests.App
{
    public class DeviceDatabaseTests
    {
        /// <summary>
        /// DBAccessor reads "db\repair_device.db" under the current directory and works on a copy
        /// under %TEMP%; it joins Windows paths, which are plain file names here, so the shipped
        /// database is put where those names point.
        /// </summary>
        [Fact]
        public void DevicePickerWalksTheShippedDatabaseFromMakersToCarriers()
        {
            // The current directory and TEMP are process-wide, so both are saved here and restored
            // in finally; otherwise later tests would run inside a deleted folder.
            string directory = Environment.CurrentDirectory;
            string temp = Environment.GetEnvironmentVariable("TEMP");
            // A new uniquely named folder per run, so files left by an earlier run cannot be
            // found; it is deleted with everything in it at the end.
            string work = Directory.CreateTempSubdirectory("rfa-db").FullName;
            try {
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(work, "app")).FullName;
                Environment.SetEnvironmentVariable("TEMP", Path.Combine(work, "temp"));
                // The target is kept as one string with backslashes so that it names exactly what
                // DBAccessor builds from the current directory.
                File.Copy(Path.Combine(AppContext.BaseDirectory, "db", "repair_device.db"), Environment.CurrentDirectory + "\\db\\repair_device.db");

                var picker = new RepairSelectedViewModel();
                // InitInfoList fills InitListInfo with one entry per manufacturer; the names are
                // sorted before comparing, so the database's row order does not matter.
                picker.InitInfoList();
                Assert.Equal(new[] { "Motorola", "Samsung" }, picker.InitListInfo.Select(i => i.manufacturer).OrderBy(m => m));
                // Each Set call takes the item picked one level up and fills the next list:
                // ManuInfo holds Samsung's five models, ModelInfo the codes of the Galaxy S8,
                // ContryInfo the countries of SM-G950F and CarrierInfo the carriers there. Single
                // also asserts that exactly one item matches.
                picker.SetManuInfo(picker.InitListInfo.Single(i => i.manufacturer == "Samsung"));
                Assert.Equal(5, picker.ManuInfo.Count);
                picker.SetModelInfo(picker.ManuInfo.Single(i => i.device_name == "Galaxy S8"));
                picker.SetCountryInfo(picker.ModelInfo.Single(i => i.model == "SM-G950F"));
                Assert.Equal(new[] { "France", "Germany", "United Kingdom" }, picker.ContryInfo.Select(i => i.contry).OrderBy(c => c));
                picker.SetCarrierInfo(picker.ContryInfo.Single(i => i.contry == "United Kingdom"));
                // Carrier and CSC are joined with a space, so the Vodafone row reads "Vodafone
                // VOD".
                Assert.Equal(new[] { "Unbranded BTU", "Vodafone VOD" }, picker.CarrierInfo.Select(i => i.carrier + " " + i.csc).OrderBy(c => c));

                Assert.Equal(2, new DBAccessor().GetDBVersion());

                // With neither the database nor its decrypted copy, the load reports -1.
                File.Delete(Environment.CurrentDirectory + "\\db\\repair_device.db");
                // This path is built from the redirected TEMP, so both places the load looks in
                // are now empty.
                File.Delete(Path.Combine(work, "temp") + "\\peldabex\\db\\repair_device.db");
                var infos = new List<DeviceInfoDB>();
                Assert.Equal(-1, new DBAccessor().LoadDeviceInfo(ref infos));
            } finally {
                // Restored before the delete, so the process no longer stands inside the folder
                // being removed.
                Environment.CurrentDirectory = directory;
                Environment.SetEnvironmentVariable("TEMP", temp);
                Directory.Delete(work, true);
            }
        }

        /// <summary>
        /// Only the last extension counts, so "a.zip.enc2" gives ".enc2". A bare name gives an
        /// empty directory, and "/" gives a null directory with an empty extension and file name.
        /// </summary>
        [Theory]
        [InlineData("fw/a.zip.enc2", "fw", ".enc2", "a.zip.enc2")]
        [InlineData("a.zip", "", ".zip", "a.zip")]
        [InlineData("/", null, "", "")]
        public void CommonHelperSplitsPaths(string path, string directory, string extension, string fileName)
        {
            Assert.Equal(directory, CommonHelper.TSGetDirectoryName(path));
            Assert.Equal(extension, CommonHelper.TSGetExtension(path));
            Assert.Equal(fileName, CommonHelper.TSGetFileName(path));
        }
    }
}
