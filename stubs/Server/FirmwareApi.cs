// Stand-in for the firmware service: the packages are the files <data folder>/firmware/<model>/<region>/
// <version>.zip. GET /api/v1/firmware/latest?model=<model>&region=<region> answers the newest one (the
// greatest version) as the firmware library's Firmware record, 404 when there is none; the file is
// served encrypted as <model>_<region>_<version>.zip.enc2 at GET /api/v1/firmware/file/<name>, with the
// firmware library stand-in's scheme: AES-256-CBC, PKCS7, key = SHA-256 of "region|model|version",
// the random IV before the cipher text. CRC is the CRC32 and Size the length of that encrypted file.
// The encrypted files are kept in a temp folder of the data folder's own, and made again when the
// package's time or size has changed.
using System;
using System.IO;
using System.IO.Hashing;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Server
{
    internal sealed class FirmwareApi : IApiPart
    {
        private const string FilePath = "/api/v1/firmware/file/";

        private readonly string _folder;
        private readonly string _encrypted;
        private readonly object _lock = new object();

        public FirmwareApi(string dataDir)
        {
            _folder = Path.GetFullPath(Path.Combine(dataDir, "firmware"));
            string folderId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(_folder)), 0, 8);
            _encrypted = Path.Combine(Path.GetTempPath(), "standin-firmware", folderId);
        }

        public bool Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod != "GET")
            {
                return false;
            }
            if (path == "/api/v1/firmware/latest")
            {
                Latest(context, context.Request.QueryString["model"] ?? "", context.Request.QueryString["region"] ?? "");
                return true;
            }
            if (path.StartsWith(FilePath))
            {
                string file = Path.Combine(_encrypted, Path.GetFileName(WebUtility.UrlDecode(path.Substring(FilePath.Length))));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    return true;
                }
                using (FileStream stream = File.OpenRead(file))
                {
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.ContentLength64 = stream.Length;
                    stream.CopyTo(context.Response.OutputStream);
                }
                return true;
            }
            return false;
        }

        private void Latest(HttpListenerContext context, string model, string region)
        {
            string folder = Path.Combine(_folder, Path.GetFileName(model), Path.GetFileName(region));
            string package = Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.zip").OrderBy(f => Path.GetFileNameWithoutExtension(f), StringComparer.Ordinal).LastOrDefault()
                : null;
            if (package == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            string version = Path.GetFileNameWithoutExtension(package);
            string name = model + "_" + region + "_" + version + ".zip.enc2";
            string encrypted = Path.Combine(_encrypted, name);
            lock (_lock)
            {
                // The encrypted file takes the package's time; its size is the IV and the package
                // padded to whole AES blocks.
                FileInfo source = new FileInfo(package);
                if (!File.Exists(encrypted) || File.GetLastWriteTimeUtc(encrypted) != source.LastWriteTimeUtc
                    || new FileInfo(encrypted).Length != 16 + (source.Length / 16 + 1) * 16)
                {
                    Encrypt(package, encrypted, region + "|" + model + "|" + version);
                    File.SetLastWriteTimeUtc(encrypted, source.LastWriteTimeUtc);
                }
            }
            Crc32 crc = new Crc32();
            using (FileStream stream = File.OpenRead(encrypted))
            {
                crc.Append(stream);
            }
            StandInServer.WriteJson(context, new
            {
                Filename = name,
                Region = region,
                Model = model,
                Version = version,
                BinaryNature = 0,
                CRC = crc.GetCurrentHashAsUInt32(),
                Size = new FileInfo(encrypted).Length
            });
        }

        private static void Encrypt(string source, string target, string keyText)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(keyText));
                aes.GenerateIV();
                using (FileStream output = File.Create(target))
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream encrypting = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (FileStream input = File.OpenRead(source))
                    {
                        input.CopyTo(encrypting);
                    }
                }
            }
        }
    }
}
