namespace ACME.Resources
{
    /// <summary>
    /// Texts UpdateView shows when the language dictionary lacks the key it asks for first.
    /// </summary>
    public static class Strings
    {
        public const string UpgradeBinSelect_Title = "Select the EQ file to write";
        public const string UpgradeProcessing = "Writing...";
    }
}
