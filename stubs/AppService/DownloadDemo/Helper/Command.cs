// Stand-in for the firmware library's server call (DownloadDemo.Helper.Command): the Firmware record
// and GetLatestFirmware, which asks the firmware server at the given base address for the newest
// firmware of a model and region: GET <base>/api/v1/firmware/latest?model=<model>&region=<region>,
// answered with the Firmware as JSON (404 or "null": none). The file itself is at
// <base>/api/v1/firmware/file/<Filename>, given in DownloadUrl.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace DownloadDemo.Helper
{
    public static class Command
    {
        private static readonly HttpClient client = new HttpClient();

        public class Firmware
        {
            public string Filename { get; set; }
            public string Region { get; set; }
            public string Model { get; set; }
            public string Version { get; set; }
            /// <summary>1: written over USB (factory key), else home key.</summary>
            public int BinaryNature { get; set; }
            public string LogicValueFactory { get; set; }
            public string LogicValueHome { get; set; }
            /// <summary>CRC32 of the downloaded (encrypted) file.</summary>
            public uint CRC { get; set; }
            /// <summary>Size of the downloaded file in bytes.</summary>
            public long Size { get; set; }
            public string DownloadUrl { get; set; }
        }

        public static Firmware GetLatestFirmware(string serverBaseUrl, string model, string region)
        {
            string baseUrl = serverBaseUrl.TrimEnd('/');
            string url = baseUrl + "/api/v1/firmware/latest?model=" + Uri.EscapeDataString(model) + "&region=" + Uri.EscapeDataString(region);
            using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                response.EnsureSuccessStatusCode();
                using (StreamReader reader = new StreamReader(response.Content.ReadAsStream()))
                {
                    Firmware firmware = JsonConvert.DeserializeObject<Firmware>(reader.ReadToEnd());
                    if (firmware != null)
                    {
                        firmware.DownloadUrl = baseUrl + "/api/v1/firmware/file/" + Uri.EscapeDataString(firmware.Filename);
                    }
                    return firmware;
                }
            }
        }
    }
}
