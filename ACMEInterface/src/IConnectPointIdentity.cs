/*
 * Describes a device by name, model, serial, tag and version. It tests tags and connect points
 * against that identity and supplies the device's default description and SDK.
 */
namespace ACME.Interface
{
    public interface IConnectPointIdentity
    {
        string ProductName { get; set; }
        string ModelNo { get; set; }
        string SerialNo { get; set; }
        string IDTag { get; set; }
        string VersionString { get; set; }
        bool IsMatch(string tag);
        bool IsMatch(IConnectPointAttribute attribute);
        IAudioAttribute GetDefaultDescription(IConnectPointAttribute attr);
        IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr);
    }
}
