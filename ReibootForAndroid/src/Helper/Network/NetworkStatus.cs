/*
 * Reports whether any network connection is up; internet access itself isn't tested.
 */
using System.Net.NetworkInformation;

namespace ReibootForAndroid.Helper.Network
{
    public static class NetworkStatus
    {
        public static bool IsAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
