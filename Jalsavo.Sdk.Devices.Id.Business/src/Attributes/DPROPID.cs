using Stemmer.Cvb.Driver;

namespace Jalsavo.Sdk.Devices.Id.Business.Attributes
{
    /// <summary>
    /// Discovery property ids, cast to the camera SDK's DiscoveryProperties.
    /// </summary>
    public enum DPROPID
    {
        Identifier = (int)DiscoveryProperties.DeviceSerialNumber
    }
}
