/*
 * Two exception types that carry only data, a path or a file version with an app version; neither
 * passes a message to the base, so Message is the default one.
 */
using System;

namespace ACME.Base {
    public class OpenHIDExceptin : Exception {
        public string Path { get; }
        public OpenHIDExceptin(string path) {
            Path = path;
        }
    }

    public class FileVersionTooHighException : Exception {
        public string FileVersion { get; }

        public string AppVersion { get; }

        public FileVersionTooHighException(string fileVerison, string appVersion) {
            FileVersion = fileVerison;
            AppVersion = appVersion;
        }
    }
}
