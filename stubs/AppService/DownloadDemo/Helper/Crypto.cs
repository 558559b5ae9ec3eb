// Stand-in for the firmware library's decryption (DownloadDemo.Helper.Crypto), with its own scheme:
// AES-256-CBC with PKCS7 padding; the key is the SHA-256 of the UTF-8 text of the SetDecryptKey
// arguments joined with "|" (region|model|version for .enc2, version|logicValue for .enc4); the first
// 16 bytes of the encrypted file are the IV. Decrypt answers 0 when done, 1 when stopped through
// SetStopDecrypt(true), 2 on failure (no key, unreadable file, wrong key); when its third argument is
// true it reports 0-100 through OnDecryptProgress.
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DownloadDemo.Helper
{
    public static class Crypto
    {
        private static byte[] key;
        private static volatile bool stop;

        public static Action<int> OnDecryptProgress { get; set; }

        public static void SetStopDecrypt(bool value)
        {
            stop = value;
        }

        public static void SetDecryptKey(string region, string model, string version)
        {
            key = SHA256.HashData(Encoding.UTF8.GetBytes(region + "|" + model + "|" + version));
        }

        public static void SetDecryptKey(string version, string logicValue)
        {
            key = SHA256.HashData(Encoding.UTF8.GetBytes(version + "|" + logicValue));
        }

        public static int Decrypt(string src, string dest, bool reportProgress)
        {
            if (key == null)
            {
                return 2;
            }
            int result = 0;
            try
            {
                using (FileStream input = File.OpenRead(src))
                using (Aes aes = Aes.Create())
                {
                    byte[] iv = new byte[16];
                    input.ReadExactly(iv);
                    aes.Key = key;
                    aes.IV = iv;
                    using (FileStream output = File.Create(dest))
                    using (CryptoStream decrypted = new CryptoStream(output, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        byte[] buffer = new byte[81920];
                        int read, lastPercent = -1;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (stop)
                            {
                                result = 1;
                                break;
                            }
                            decrypted.Write(buffer, 0, read);
                            int percent = (int)(input.Position * 100 / input.Length);
                            if (reportProgress && percent != lastPercent)
                            {
                                lastPercent = percent;
                                OnDecryptProgress?.Invoke(percent);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A stop leaves an unfinished last block, whose padding check fails on closing.
                if (result == 0)
                {
                    Trace.WriteLine("Decrypt " + src + ": " + ex.Message);
                    result = 2;
                }
            }
            if (result != 0 && File.Exists(dest))
            {
                File.Delete(dest);
            }
            return result;
        }
    }
}
