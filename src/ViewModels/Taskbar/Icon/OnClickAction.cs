namespace iBardWpfClient.ViewModels.Taskbar.Icon
{
    /// <summary>
    /// What a left click on the tray icon does.
    /// </summary>
    public enum OnClickAction
    {
        OpenProgressPopup
    }
}
