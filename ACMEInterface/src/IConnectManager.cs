/*
 * Transport contract that initialises, scans for or listens to devices, and raises arrival and
 * removal events. It also holds the match rules that devices are checked against.
 */
using System;
using System.Collections.Generic;


namespace ACME.Interface
{
    public interface IConnectManager
    {
        bool Inited { get; set; }
        bool Active { get; set; }//监听或者扫描的那个
        void Init();
        IAudioDevice Scan();
        void Listen();
        event EventHandler<DeviceNotificationArgs> DeviceArrival;
        event EventHandler<DeviceNotificationArgs> DeviceRemove;
        List<IConnectPointMatchRule> DeviceMatchRules { get; }
        void AddMatchRule(IConnectPointMatchRule rule);
    }
}
