using System;
using iBardWpfClient.ViewModels.General;

namespace iBardWpfClient.Ex
{
    /// <summary>
    /// Holds the window of one view model for WindowVMConnector.
    /// </summary>
    public interface IHolder : IDisposable
    {
        WindowViewModel ViewModel { get; }

        void Close();
    }

    public interface IClosable
    {
        void Close();
    }
}
