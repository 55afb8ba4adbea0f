namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    /// <summary>
    /// The icon of a tray balloon.
    /// </summary>
    public enum BalloonTipIcons
    {
        None,
        Info,
        Warning,
        Error
    }
}
