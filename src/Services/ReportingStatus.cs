namespace iBardWpfClient.Services
{
    /// <summary>
    /// Whether a problem report can be sent or is being sent.
    /// </summary>
    public enum ReportingStatus
    {
        CanSend,
        Sending
    }
}
