namespace ACME.Rex
{
    /// <summary>
    /// Values fixed for this build: the OEM tag and ids the program and the update check identify
    /// themselves with, and the start-up choices App reads (empty means the default).
    /// </summary>
    public static class BuildProperties
    {
        public static string OEMTag = "ACME";
        public static string OEMCompanyName = "ACME";
        public static string OEMModelPrefix = "";
        /// <summary>
        /// Only boxes with this customer id are accepted; 255 would accept every customer's box.
        /// </summary>
        public static byte OEMCustomIdHigh = 0x01;
        public static byte[] OEMCustomIdLow = new byte[] { 0x01 };
        /// <summary>
        /// Empty: the demo model is asked for when no box is found.
        /// </summary>
        public static string FixDemoModel = "";
        /// <summary>
        /// Empty: the languages follow the OS.
        /// </summary>
        public static string InitLanguage = "";
        public static string StartLanguage = "";
        public static string OEMSyncLogic = "_default";
        /// <summary>
        /// Empty: MainWindow.
        /// </summary>
        public static string OEMMainWindowClass = "";
        /// <summary>
        /// Empty: Theme/ACMEDEFAULT.xaml.
        /// </summary>
        public static string OEMThemeName = "";
    }
}
