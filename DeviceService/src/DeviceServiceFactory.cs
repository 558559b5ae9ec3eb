using System;

namespace DeviceService
{
    public class DeviceServiceFactory
    {
        public DeviceServiceFactory()
        {
        }

        /// <summary>
        /// serviceName goes to Type.GetType, so a type outside the calling assembly or mscorlib
        /// needs its assembly-qualified name.
        /// </summary>
        public IDeviceService GetInstance(string serviceName)
        {
            try
            {
                // Type.GetType throws TypeLoadException when the name does not resolve; that case
                // is logged and yields null.
                return (IDeviceService)Activator.CreateInstance(Type.GetType(serviceName, true));
            }
            catch (System.TypeLoadException ex)
            {
                Console.WriteLine("I dont know this kind of device,exception caught - {0}", ex.Message);
            }
            return null;
        }
    }
}
