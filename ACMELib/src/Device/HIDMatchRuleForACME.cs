using System;
using ACME.Interface;
using ACME.Communicate;

namespace ACME.Device
{
    /// <summary>
    /// Support Hid via ACME's method to find and connect a device.
    /// </summary>
    public class HIDMatchRuleForACME : IConnectPointMatchRule
    {
        #region IConnectPointMatchRule implement
        /// <summary>
        /// Not use yet.
        /// </summary>
        public IContext Context
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Save this object describe how to indentify a hid device.
        /// </summary>
        public IHIDIdentity Identity { get; set; }

        /// <summary>
        /// Who has this attribute and can't discover the hid work method.
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public virtual IDeviceSDK GetDeviceHandler(IConnectPointAttribute attr)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Create a rule with the identity that describes the hid device.
        /// </summary>
        /// <param name="identity"></param>
        public HIDMatchRuleForACME(IHIDIdentity identity)
        {
            Identity = identity;
        }

        /// <summary>
        /// Try to create a device, it will open the device.
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public IAudioDevice CreateDevice(IConnectPointAttribute attr)
        {
            // Only an HIDConnectPoint can be opened here; any other attribute type yields null
            // without touching the identity.
            HIDConnectPoint connectPoint=attr as HIDConnectPoint;
            if (connectPoint != null)
            {
                // The identity returns null when the attribute does not match its VID, PID and
                // report lengths, so the description passed on may be null.
                IAudioAttribute desc = Identity.GetDefaultDescription(attr);
                HIDDevice dev = new HIDDevice(connectPoint, desc, Identity.GetDeviceSDK(attr));
                bool checkProtocol = true;
                // Identities that set SkipOpenCheck open the device without the protocol check;
                // all others are checked.
                if (Identity.SkipOpenCheck)
                {
                    checkProtocol = false;
                }
                dev.Open(checkProtocol, desc);
                // A device that fails to connect is dropped and null is returned, so callers must
                // treat null as "not this rule's device".
                if (dev.Connected)
                {
                    return dev;
                }
            }
            return null;
        }

        /// <summary>
        /// Check input tag string has the same vendor and product ID.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool IsMatch(string tag)
        {
            IHIDIdentity id=Identity;
            // Builds the same "VID_xxxx&PID_xxxx" pattern as ACMEIdentity.IsMatch(string), with
            // four upper-case hex digits each, e.g. VID 0x13AA and PID 0x1220 give
            // "VID_13AA&PID_1220".
            string match= string.Format("VID_{0:X4}&PID_{1:X4}",id.VID,id.PID);
            // The tag is upper-cased, whatever the current culture, before the search so lower-case
            // hex in a device path still matches; a null tag never matches.
            return (tag != null && tag.ToUpperInvariant().Contains(match));
        }

        /// <summary>
        /// See if the object has the same target with input attribute object.
        /// </summary>
        /// <param name="attr"></param>
        /// <returns></returns>
        public virtual bool IsMatch(IConnectPointAttribute attr)
        {
            return Identity.IsMatch(attr);
        }

        public IDeviceSDK GetDeviceSDK(IConnectPointAttribute attr)
        {
            return Identity.GetDeviceSDK(attr);
        }
        #endregion

    }
}
