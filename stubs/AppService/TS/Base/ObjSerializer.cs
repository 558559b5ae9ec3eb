// Stand-in for the vendor's serializer (TS.Base.ObjSerializer): reads an object from a JSON file.
using System.IO;
using Newtonsoft.Json;

namespace TS.Base
{
    public static class ObjSerializer
    {
        public static T JsonFileToObject<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
