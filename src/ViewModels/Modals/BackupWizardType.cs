namespace iBardWpfClient.ViewModels.Modals
{
    /// <summary>
    /// The wizard that the welcome dialog opens.
    /// </summary>
    public enum BackupWizardType
    {
        Files,
        Smb,
        Databases
    }
}
