// Stand-in for the vendor application framework's command service (AppService.IPublicMethod and its
// exported implementation): runs adb and fastboot from <system drive>\peldabex\adb, where the program
// copies them, else from PATH, and runs shell command lines. Outputs are never null.
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace AppService
{
    public interface IPublicMethod
    {
        void CallCmd(string cmdLine, out string error, out string output);
        void AdbCmd(string arguments, out string output, out string error);
        void FastbootCmd(string arguments, out string output, out string error);
    }

    [Export(typeof(IPublicMethod))]
    public class PublicMethod : IPublicMethod
    {
        public void CallCmd(string cmdLine, out string error, out string output)
        {
            Run("cmd.exe", "/c " + cmdLine, out output, out error);
        }

        public void AdbCmd(string arguments, out string output, out string error)
        {
            Run(ToolPath("adb"), arguments, out output, out error);
        }

        public void FastbootCmd(string arguments, out string output, out string error)
        {
            Run(ToolPath("fastboot"), arguments, out output, out error);
        }

        private static string ToolPath(string name)
        {
            string root = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.Windows));
            string path = string.IsNullOrEmpty(root) ? string.Empty : Path.Combine(root, "peldabex", "adb", name + ".exe");
            return File.Exists(path) ? path : name;
        }

        private static void Run(string fileName, string arguments, out string output, out string error)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (Process process = Process.Start(info))
                {
                    Task<string> outTask = process.StandardOutput.ReadToEndAsync();
                    Task<string> errTask = process.StandardError.ReadToEndAsync();
                    process.WaitForExit();
                    output = outTask.Result;
                    error = errTask.Result;
                }
            }
            catch (Exception ex)
            {
                output = string.Empty;
                error = ex.Message;
            }
        }
    }
}
