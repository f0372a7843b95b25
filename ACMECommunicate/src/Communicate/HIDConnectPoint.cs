using System;
using HidSharp;
using ACME.Interface;

namespace ACME.Communicate
{
    /// <summary>
    /// One HID endpoint found by a scan. It keeps the HidSharp device it came from, so the device
    /// made for it can open it; DummyAttribute and hand-made points have none and cannot be opened.
    /// </summary>
    public class HIDConnectPoint : IConnectPointAttribute
    {
        /// <summary>
        /// The point of the demo device: no HID device behind it.
        /// </summary>
        public static HIDConnectPoint DummyAttribute { get; } = new HIDConnectPoint() { ProductName = "Dummy" };

        public HIDConnectPoint()
        {
        }

        public HIDConnectPoint(HidDevice device)
        {
            Device = device;
            VendorID = (ushort)device.VendorID;
            ProductID = (ushort)device.ProductID;
            InputReportByteLength = (ushort)device.GetMaxInputReportLength();
            OutputReportByteLength = (ushort)device.GetMaxOutputReportLength();
            SerialNumber = device.GetSerialNumber();
        }

        public HidDevice Device { get; private set; }
        public ushort VendorID { get; set; }
        public ushort ProductID { get; set; }
        public string SerialNumber { get; set; }

        #region IConnectPointAttribute
        public string ProductName { get; set; }
        public string MachineNumber { get; set; }
        public ushort InputReportByteLength { get; set; }
        public ushort OutputReportByteLength { get; set; }

        public bool IsEqual(IConnectPointAttribute other)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// id is the USB path of a plug event (\\?\USB#VID_13AA&amp;PID_1220#serial#{guid}), which is
        /// matched on VID, PID and, when this point knows it, the serial number.
        /// </summary>
        public bool IsEqual(string id)
        {
            if (id == null)
            {
                return false;
            }
            string tag = id.ToUpper();
            if (!tag.Contains(String.Format("VID_{0:X4}&PID_{1:X4}", VendorID, ProductID)))
            {
                return false;
            }
            return String.IsNullOrEmpty(SerialNumber) || tag.Contains("#" + SerialNumber.ToUpper() + "#");
        }

        public object Clone()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
