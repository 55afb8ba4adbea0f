namespace iBardWpfClient.Common.Remoting
{
    /// <summary>
    /// What a second launch asks the running instance to do.
    /// </summary>
    public enum CliMessageType
    {
        ShowWindow,
        CloseApp
    }
}
