namespace ACME.TheWord
{
    /// <summary>
    /// Words used by the sync dialogs. NEEDCLOSESETTING and APPNAME are resource keys of the
    /// language dictionaries (the message box looks them up); CH is the prefix of a channel's name.
    /// </summary>
    public static class GlobalWord
    {
        public const string CH = "CH";
        public const string NEEDCLOSESETTING = "NEEDCLOSESETTING";
        public const string APPNAME = "APPNAME";
    }
}
