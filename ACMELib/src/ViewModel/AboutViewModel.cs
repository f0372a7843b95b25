using System;

namespace ACME.ViewModel
{
    public class AboutViewModel : BaseViewModel
    {
        /// <summary>
        /// Program Version
        /// </summary>
        public string PrgVersion
        {
            get { return prgVersion; }
            set
            {
                // Ordinal comparison checks characters exactly, so strings that differ only in
                // letter case count as different and raise the event. Two nulls count as equal, so
                // assigning null over null raises nothing.
                if (string.Equals(this.prgVersion, value, StringComparison.Ordinal))
                    return;
                prgVersion = value;
                // Notify is virtual in BaseViewModel, so an override in a subclass runs on every
                // change here, and nameof keeps the raised name tied to the property if it is
                // renamed.
                Notify(nameof(this.PrgVersion));
            }
        }

        /// <summary>
        /// Like every string field in this class, it starts null, so a view that binds before the
        /// first assignment reads null.
        /// </summary>
        private string prgVersion;

        public string CustomId
        {
            get { return customId; }
            set
            {
                if (string.Equals(this.customId, value, StringComparison.Ordinal))
                    return;
                customId = value;
                Notify(nameof(this.CustomId));
            }
        }

        private string customId;
        /// <summary>
        /// Program Version Date
        /// </summary>
        public string PrgVersionDate
        {
            get { return prgVersionDate; }
            set
            {
                if (string.Equals(this.prgVersionDate, value, StringComparison.Ordinal))
                    return;
                prgVersionDate = value;
                Notify(nameof(this.PrgVersionDate));
            }
        }
        private string prgVersionDate;
        /// <summary>
        /// Copyright infomation
        /// </summary>
        public string PrgCopyright
        {
            get { return prgCopyright; }
            set
            {
                if (string.Equals(this.prgCopyright, value, StringComparison.Ordinal))
                    return;
                prgCopyright = value;
                Notify(nameof(this.PrgCopyright));
            }
        }
        private string prgCopyright;
        /// <summary>
        /// Model number of device
        /// </summary>
        public string DeviceModel
        {
            get { return deviceModel; }
            set
            {
                if (string.Equals(this.deviceModel, value, StringComparison.Ordinal))
                    return;
                deviceModel = value;
                Notify(nameof(this.DeviceModel));
            }
        }
        private string deviceModel;
        /// <summary>
        /// Hardware Version
        /// </summary>
        public string DeviceVersion
        {
            get { return deviceVersion; }
            set
            {
                if (string.Equals(this.deviceVersion, value, StringComparison.Ordinal))
                    return;
                deviceVersion = value;
                Notify(nameof(this.DeviceVersion));
            }
        }
        private string deviceVersion;
        /// <summary>
        /// Customization Tag
        /// </summary>
        public string CustomerModel
        {
            get { return customerModel; }
            set
            {
                if (string.Equals(this.customerModel, value, StringComparison.Ordinal))
                    return;
                customerModel = value;
                Notify(nameof(this.CustomerModel));
            }
        }
        private string customerModel;
        /// <summary>
        /// BT Version
        /// </summary>
        public string BTVersion
        {
            get { return btVersion; }
            set
            {
                if (string.Equals(this.btVersion, value, StringComparison.Ordinal))
                    return;
                btVersion = value;
                Notify(nameof(this.BTVersion));
            }
        }
        private string btVersion;
        /// <summary>
        /// BT Protocol supported
        /// </summary>
        public string Protocol
        {
            get { return protocol; }
            set
            {
                if (string.Equals(this.protocol, value, StringComparison.Ordinal))
                    return;
                protocol = value;
                Notify(nameof(this.Protocol));
            }
        }
        private string protocol;


        /// <summary>
        /// Connected, InUpdateMode and WindowClosed start false, so assigning false before any true
        /// is seen as no change and raises no event.
        /// </summary>
        private bool connected;
        /// <summary>
        /// If the device is Connected
        /// </summary>
        public bool Connected
        {
            get { return connected; }
            set
            {
                if (connected == value)
                    return;
                connected = value;
                Notify(nameof(this.Connected));
            }
        }

        private string binFileName;

        public string BinFileName
        {
            get { return binFileName; }
            set
            {
                // Same ordinal check as the other text properties, so a file name that differs
                // only in case counts as a change.
                if (string.Equals(this.binFileName, value, StringComparison.Ordinal))
                    return;
                binFileName = value;
                Notify(nameof(this.BinFileName));
            }
        }

        private bool inUpdateMode;
        public bool InUpdateMode
        {
            get { return inUpdateMode; }
            set
            {
                if (inUpdateMode == value)
                    return;
                inUpdateMode = value;
                Notify(nameof(this.InUpdateMode));
            }
        }

        private bool windowClosed;

        public bool WindowClosed
        {
            get { return windowClosed; }
            set
            {
                if (windowClosed == value)
                    return;
                // The setter only stores the flag and notifies, and nothing in this class acts on
                // it, so any reaction to the window closing belongs to a listener.
                windowClosed = value;
                Notify(nameof(this.WindowClosed));
            }
        }

    }
}
