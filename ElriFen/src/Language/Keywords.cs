namespace ACME.Language
{
    /// <summary>
    /// Keys and words of the delay page: DelaySyncVM is the key of the page's view-model resource,
    /// OutputChanel a language key, GroupColorKey the prefix of the theme's group colours
    /// (GroupColorKey1..8), and Empty the text of the entry that takes a channel out of its group
    /// (compared upper-cased).
    /// </summary>
    public static class Keywords
    {
        public const string DelaySyncVM = "DelaySyncVM";
        public const string OutputChanel = "OutputChanel";
        public const string GroupColorKey = "GroupColorKey";
        public const string Empty = "NONE";
    }
}
