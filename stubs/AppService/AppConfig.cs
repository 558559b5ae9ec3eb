// Stand-in for the vendor application framework's configuration (AppService.AppConfig): read from the
// binary file config/AppConfig.dat that ships with the program. Layout (BinaryReader, little-endian,
// strings UTF-8 with a 7-bit-encoded length prefix): string Site, int32 PID, int32 MainPID,
// string WebSite (base address of the product web site). Version and BuildTime are set by the program.
// Current holds the configuration in use, so that code without WPF (links, downloads) can read it.
using System;
using System.IO;
using System.Text;

namespace AppService
{
    public class AppConfig
    {
        public static AppConfig Current { get; set; }

        public string Site { get; set; }
        public int PID { get; set; }
        public int MainPID { get; set; }
        public string WebSite { get; set; }
        public Version Version { get; set; }
        public string BuildTime { get; set; }

        public static AppConfig ReadFromBinaryFile(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path), Encoding.UTF8))
            {
                return new AppConfig()
                {
                    Site = reader.ReadString(),
                    PID = reader.ReadInt32(),
                    MainPID = reader.ReadInt32(),
                    WebSite = reader.ReadString()
                };
            }
        }
    }
}
