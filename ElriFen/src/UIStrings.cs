namespace ACME
{
    /// <summary>
    /// Texts of the EQ flash tool in UpdateView. The FlashToolViewModel_Upgrade* values are
    /// language keys, each the member's own name; the file filters and the save error are shown as
    /// they are.
    /// </summary>
    public static class UIStrings
    {
        public const string FlashToolViewModel_UpgradeBinNotInit = "FlashToolViewModel_UpgradeBinNotInit";
        public const string FlashToolViewModel_UpgradeBinSelect_Title = "FlashToolViewModel_UpgradeBinSelect_Title";
        public const string FlashToolViewModel_UpgradeSelectFile = "FlashToolViewModel_UpgradeSelectFile";
        public const string FlashToolViewModel_UpgradeDataNull = "FlashToolViewModel_UpgradeDataNull";
        public const string FlashToolViewModel_UpgradeProcessing = "FlashToolViewModel_UpgradeProcessing";
        public const string FlashToolViewModel_UpgradeComplete = "FlashToolViewModel_UpgradeComplete";
        public const string FlashToolViewModel_UpgradeReading = "FlashToolViewModel_UpgradeReading";
        public const string FlashToolViewModel_UpgradeReadSucceed = "FlashToolViewModel_UpgradeReadSucceed";
        public const string FlashToolViewModel_UpgradeSave = "FlashToolViewModel_UpgradeSave";

        public const string FlashToolViewModel_UpgradeBinSelect_Filter = "BIN (*.bin)|*.bin";
        public const string FlashToolViewModel_UpgradeBinSelect_Filter8CHEQ = "8CH EQ BIN (*.bin)|*.bin";
        public const string FileSave_Error = "File save error: ";
    }
}
