using System;

namespace CommonRegister.Models.HttpJsons
{
    /// <summary>
    /// One licence of the account: how many PCs it covers (total_pcs), how many are still free
    /// (pcs), and when it expires (expire_time, Unix seconds).
    /// </summary>
    public class ZendeLioPermissionsDataJson
    {
        public int total_pcs { get; set; }

        public int pcs { get; set; }

        public int used_pcs { get; set; }

        public long expire_time { get; set; }

        public bool IsExpired
        {
            get { return expire_time < DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }
    }
}
