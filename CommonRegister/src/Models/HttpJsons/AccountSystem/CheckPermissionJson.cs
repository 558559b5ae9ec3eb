/*
 * Two request shapes with no renaming attributes, so their lowercase property names are the JSON
 * keys as written.
 */
namespace CommonRegister.Models.HttpJsons.AccountSystem
{
    class CheckPermissionJson
    {
        public string equipment { get; set; }

        public string uuid { get; set; }

        public int pid { get; set; }
    }

    class AddTimeJson
    {
        public int pid { get; set; }

        public int days { get; set; }
    }
}
