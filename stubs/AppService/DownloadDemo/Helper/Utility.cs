// Stand-in for the firmware library's checks (DownloadDemo.Helper.Utility): CRCCheck tells whether the
// CRC32 of a file is the given value.
using System.IO;
using System.IO.Hashing;

namespace DownloadDemo.Helper
{
    public static class Utility
    {
        public static bool CRCCheck(string file, uint crc)
        {
            Crc32 crc32 = new Crc32();
            using (FileStream stream = File.OpenRead(file))
            {
                crc32.Append(stream);
            }
            return crc32.GetCurrentHashAsUInt32() == crc;
        }
    }
}
