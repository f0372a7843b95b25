using System;
using System.Collections.Generic;
using HidSharp;
using ACME.Interface;

namespace ACME.Communicate
{
    /// <summary>
    /// Finds the box among the HID devices: each device a rule knows by the VID and PID in its path
    /// is wrapped in a HIDConnectPoint and offered to the match rules in order; a rule that matches
    /// creates and opens the device. Other HID devices are not opened, as some refuse it.
    /// </summary>
    public class HIDCommunicate : IConnectManager
    {
        public HIDCommunicate(List<IConnectPointMatchRule> rules)
        {
            DeviceMatchRules = rules;
        }

        /// <summary>
        /// The HID devices scanned; DeviceList.Local unless set.
        /// </summary>
        public DeviceList Devices { get; set; }

        #region IConnectManager
        public bool Inited { get; set; }
        public bool Active { get; set; }
        public List<IConnectPointMatchRule> DeviceMatchRules { get; private set; }

        public event EventHandler<DeviceNotificationArgs> DeviceArrival;
        public event EventHandler<DeviceNotificationArgs> DeviceRemove;

        public void Init()
        {
            Devices = Devices ?? DeviceList.Local;
            Inited = true;
        }

        /// <summary>
        /// The first device a matching rule could open and connect, or null.
        /// </summary>
        public IAudioDevice Scan()
        {
            foreach (HidDevice hid in (Devices ?? DeviceList.Local).GetHidDevices())
            {
                if (!DeviceMatchRules.Exists(rule => rule.IsMatch(hid.DevicePath)))
                {
                    continue;
                }
                HIDConnectPoint attr = new HIDConnectPoint(hid);
                foreach (IConnectPointMatchRule rule in DeviceMatchRules)
                {
                    if (rule.IsMatch(attr))
                    {
                        IAudioDevice device = rule.CreateDevice(attr);
                        if (device != null)
                        {
                            device.IODevice = this;
                            return device;
                        }
                    }
                }
            }
            return null;
        }

        public void Listen()
        {
            throw new NotImplementedException();
        }

        public void AddMatchRule(IConnectPointMatchRule rule)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
