/*
 * Relays device-configuration changes: DeviceChanged, the receiving side, raises
 * DeviceConfigurationChanged with EventArgs.Empty to the handlers registered through the event's
 * accessors and held in the event wrapper.
 */
using System;
using iBardWpfClient.Services.General;
using Utils;

namespace iBardWpfClient.Services
{
    class DeviceChangeService : ServiceBase, IDeviceChangeReciverService, IDeviceChangeNotificationService
    {
        private readonly ThreadSafeEventWrapper<EventArgs> _deviceConfigurationChanged = new ThreadSafeEventWrapper<EventArgs>();

        public event EventHandler<EventArgs> DeviceConfigurationChanged
        {
            add { _deviceConfigurationChanged.AddHandler(value); }
            remove { _deviceConfigurationChanged.RemoveHandler(value); }
        }

        public void DeviceChanged()
        {
            OnDeviceConfigurationChanged();
        }

        private void OnDeviceConfigurationChanged()
        {
            _deviceConfigurationChanged.Raise(this, EventArgs.Empty);
        }
    }
}
