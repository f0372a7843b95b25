/*
 * Holds the vendor ID, product ID and product name of a found USB device.
 */
namespace ACME.ExternDevice
{
    public class HIDD_VIDPID
    {
        public ushort VendorID;
        public ushort ProductID;
        public string ProductName;
    }
}
