namespace ACME
{
    /// <summary>
    /// File names the program writes.
    /// </summary>
    public static class FileInputOutput
    {
        /// <summary>
        /// Extension of the flash images saved by UpdateView (given to a save dialog, no dot).
        /// </summary>
        public const string BIN_FILE_EXTENSION = "bin";
    }
}
