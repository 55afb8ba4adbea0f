namespace iBardWpfClient.Views.Helpers
{
    /// <summary>
    /// Size of the file icons that IconsProvider gives.
    /// </summary>
    public enum IconSize
    {
        Small,
        Large
    }
}
