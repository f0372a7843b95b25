/*
 * Event argument types: a property-change notice that also carries the old value, the new value
 * and a source, plus carriers for a working state, received bytes and error details.
 */
using System;

namespace ACME.Base {
    public class PropertyChangedWithOldValueEventArgs : System.ComponentModel.PropertyChangedEventArgs {
        public PropertyChangedWithOldValueEventArgs(string propertyName) : base(propertyName) { }

        /// <summary>
        /// These are public fields set after construction, not constructor parameters, so a sender
        /// that skips them passes nulls.
        /// </summary>
        public object OldValue;
        public object NewValue;

        public object OriginalSource;
    }

    public class BatchWorkEventArgs : EventArgs {
        public DeviceWorkingState State { get; set; }
    }

    public class DataReceivedEventArgs : EventArgs {
        public byte[] Data { get; set; }
    }

    public class ErrorEventArgs : EventArgs {
        public int ErrorCode { get; set; }
        public FailReason Reason { get; set; }
        public byte FunctionNo { get; set; }
        public byte SubFunction { get; set; }
        public string ErrorMessage { get; set; }
        public object Value { get; set; }
    }
}
