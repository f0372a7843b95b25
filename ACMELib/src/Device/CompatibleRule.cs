namespace ACME.Device {
    class CompatibleRule {
        /// <summary>
        /// Defaults to null until assigned; this class never checks or compiles it.
        /// </summary>
        public string RegexPattern;
        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public bool MatchIfEmpty;
    }
}
