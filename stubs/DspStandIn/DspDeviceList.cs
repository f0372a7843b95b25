// Stand-in for the DSP box: the list of HID devices a scan sees, holding the stand-in boxes given.
using System.Collections.Generic;
using HidSharp;

namespace DspStandIn
{
    public class DspDeviceList : DeviceList
    {
        private readonly List<Device> devices;

        public DspDeviceList(params Device[] devices)
        {
            this.devices = new List<Device>(devices);
        }

        public override IEnumerable<Device> GetAllDevices()
        {
            return devices;
        }

        public override bool AreDriversBeingInstalled
        {
            get { return false; }
        }
    }
}
