namespace iBardWpfClient.Services
{
    /// <summary>
    /// The startup phase, in the order the phases run.
    /// </summary>
    public enum InitializationStatus
    {
        ServiceInitialization,
        WpfInitialization,
        Logging,
        GuiInitialization,
        Completed
    }
}
