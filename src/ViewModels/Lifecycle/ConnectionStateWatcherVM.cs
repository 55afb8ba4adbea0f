using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.ViewModels.Lifecycle
{
    /// <summary>
    /// Registered at startup with the other application-wide view models; nothing reads it yet.
    /// </summary>
    public class ConnectionStateWatcherVM : BaseViewModel
    {
    }
}
