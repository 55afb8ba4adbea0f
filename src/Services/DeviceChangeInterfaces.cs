using System;
using iBardWpfClient.Services.General;

namespace iBardWpfClient.Services
{
    /// <summary>
    /// Takes the notice that the machine's devices changed (a drive was added or removed).
    /// </summary>
    public interface IDeviceChangeReciverService
    {
        void DeviceChanged();
    }

    /// <summary>
    /// Tells its subscribers that the machine's devices changed.
    /// </summary>
    public interface IDeviceChangeNotificationService : IServiceBase
    {
        event EventHandler<EventArgs> DeviceConfigurationChanged;
    }

    /// <summary>
    /// A view model whose window passes the system's device change notices on.
    /// </summary>
    public interface IDeviceChangeReciver
    {
        void DeviceChanged();
    }
}
