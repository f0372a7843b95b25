/*
 * Property-change event data extended with public old value, new value and source fields, which
 * the caller assigns after construction.
 */
using System.ComponentModel;

namespace ACME.Interface
{
    public class PropertyChangedWithOldValueEventArgs : PropertyChangedEventArgs
    {
        public object OldValue;
        public object NewValue;
        public object OriginalSource;
        public PropertyChangedWithOldValueEventArgs(string propertyName) : base(propertyName) {}
    }
}
