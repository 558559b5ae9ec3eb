/*
 * Formats a byte count in steps of 1024, with up to two decimals.
 */
namespace ReibootForAndroid.Helper
{
    public static class Common
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A byte count for display: 2560 gives "2.5 KB".
        /// </summary>
        public static string GetStringFromSize(double size)
        {
            int unit = 0;
            // Stops at TB: 2^50 bytes gives "1024 TB"; below 1024 stays in B, e.g. 512 gives "512
            // B".
            while (size >= 1024 && unit < Units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return size.ToString("0.##") + " " + Units[unit];
        }
    }
}
