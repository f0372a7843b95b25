/*
 * Rule that recognises a connect point by tag or attribute, then builds the matching device and
 * SDK.
 */
namespace ACME.Interface
{
    public interface IConnectPointMatchRule
    {
        IContext Context { get; set; }
        bool IsMatch(string tag);
        bool IsMatch(IConnectPointAttribute attr);
        IAudioDevice CreateDevice(IConnectPointAttribute attr);
        IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr);
    }
}
