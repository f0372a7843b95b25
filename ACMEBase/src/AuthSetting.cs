/*
 * Holds one entry's number, name, Pw, flag byte, current state and unlock state, and raises
 * PropertyChanged only when a setter really changes a value. Each setter compares with its field
 * and returns early on equality, so repeating an assignment raises nothing. Strings compare
 * ordinally, so a change of case still counts as a change. IsEncrypted is derived from Flag and
 * Pw, so both of their setters also announce IsEncrypted before their own name.
 */
using System.ComponentModel;
using System;

namespace ACME.Base {
    public class AuthSetting : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public uint No {
            get {
                return no;
            }
            set {
                if (no == value) {
                    return;
                }
                no = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(No)));
            }
        }
        public bool IsCurrent {
            get {
                return isCurrent;
            }
            set {
                if (isCurrent == value) {
                    return;
                }
                isCurrent = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCurrent)));
            }
        }
        public byte Flag {
            get {
                return flag;
            }
            set {
                if (flag == value) {
                    return;
                }
                flag = value;
                // IsEncrypted has no setter, so these notices from Flag and Pw are the only way
                // listeners learn that it may have changed.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEncrypted)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Flag)));
            }
        }
        public string Name {
            get {
                return name;
            }
            set {
                if (string.Equals(name, value, StringComparison.Ordinal)) {
                    return;
                }
                name = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Name)));
            }
        }
        public string Pw {
            get {
                return pw;
            }
            set {
                if (string.Equals(pw, value, StringComparison.Ordinal)) {
                    return;
                }
                pw = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEncrypted)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Pw)));
            }
        }

        public bool IsUnLock {
            get { return isUnLock; }
            set {
                if (isUnLock == value) {
                    return;
                }
                isUnLock = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsUnLock)));
            }
        }
        /// <summary>
        /// True only when bit 0 of Flag is set and Pw is non-empty: Flag 0x03 with Pw "a" gives
        /// true, while Flag 0x02 gives false whatever Pw holds.
        /// </summary>
        public bool IsEncrypted =>(Flag & 1) != 0 && !string.IsNullOrEmpty(Pw);

        private uint no;
        private bool isCurrent;
        private byte flag;
        private string name;
        private string pw;
        /// <summary>
        /// Starts true, unlike the other flags, so a new entry reads as unlocked until it is set
        /// otherwise.
        /// </summary>
        private bool isUnLock = true;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
            // Reading the event into a local first means a handler removed between the null test
            // and the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, eventArgs);
            }
        }
    }
}
