namespace ReibootForAndroid.Models
{
    /// <summary>
    /// A promotion from the activity API: its image address and, once downloaded, the local file.
    /// </summary>
    public class DiscountCode
    {
        public string Image { get; set; }

        public string LocalImage { get; set; }
    }

    public class DiscountCodeResult
    {
        public int Status { get; set; }

        public DiscountCode Body { get; set; }
    }
}
