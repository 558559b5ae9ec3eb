// Stand-in for the vendor's launch check (SecurityLaunchCLR.__n6fb921e7dcc6c52da81a8987): tells whether
// the program's files were modified. It compares the SHA-256 of each file named in files.sha256 beside
// the program (lines "<hex sha256>  <path relative to the program folder>", written by the build) with
// the file on disk; a missing or empty list, a missing file or any mismatch counts as modified.
using System;
using System.IO;
using System.Security.Cryptography;

namespace SecurityLaunchCLR
{
    public class __n6fb921e7dcc6c52da81a8987
    {
        private const string ListFileName = "files.sha256";

        private static readonly __n6fb921e7dcc6c52da81a8987 instance = new __n6fb921e7dcc6c52da81a8987();

        public static __n6fb921e7dcc6c52da81a8987 Instance()
        {
            return instance;
        }

        public bool CheckFilesBeModified()
        {
            string folder = AppContext.BaseDirectory;
            string list = Path.Combine(folder, ListFileName);
            if (!File.Exists(list))
            {
                return true;
            }
            int checkedFiles = 0;
            foreach (string line in File.ReadAllLines(list))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                int space = line.IndexOf(' ');
                if (space < 0)
                {
                    return true;
                }
                string file = Path.Combine(folder, line.Substring(space).Trim().Replace('\\', Path.DirectorySeparatorChar));
                if (!File.Exists(file) || !string.Equals(Hash(file), line.Substring(0, space), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                checkedFiles++;
            }
            return checkedFiles == 0;
        }

        private static string Hash(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return Convert.ToHexString(SHA256.HashData(stream));
            }
        }
    }
}
