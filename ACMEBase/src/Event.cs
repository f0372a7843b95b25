using System;
using System.Linq;

namespace ACME.Base {
    public class ConnectionStateChangedArg : EventArgs {
        /// <summary>
        /// Current connection state of the connection
        /// </summary>
        public ConnectionState CurrentState { get; set; }
    }

    public class ReceiveDataResultArg : EventArgs {
        /// <summary>
        /// Data get from the device
        /// </summary>
        public byte[] Data { get; set; }
    }

    public class OnInfoArg : EventArgs {
        /// <summary>
        /// Info level
        /// </summary>
        public LogInfoLevel Level { get; set; }
        /// <summary>
        /// Information
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Other arguments
        /// </summary>
        public object[] Args { get; set; }
        /// <summary>
        /// Args is the params array, so calling with no extra arguments gives an empty array rather
        /// than null.
        /// </summary>
        public OnInfoArg(string message, LogInfoLevel level = LogInfoLevel.INFO, params object[] args) {
            this.Message = message;
            this.Level = level;
            this.Args = args;
        }
    }

    public class OnErrorArg : OnInfoArg {
        public int ErrorCode { get; set; }

        /// <summary>
        /// Always logs at ERROR level with an empty argument array; the numeric code is kept apart
        /// in ErrorCode.
        /// </summary>
        public OnErrorArg(string message, int err) : base(message, LogInfoLevel.ERROR, new object[] { }) {
            this.ErrorCode = err;
        }
    }
}
