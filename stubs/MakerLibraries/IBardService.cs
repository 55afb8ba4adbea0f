// Stand-in for the maker's in-process service entry (IBardService); the service runs as its own process here.
using System;
using ServiceClientCommon;

namespace IBardService
{
    /// <summary>The logic of the background service when hosted inside the GUI process.</summary>
    public class MainLogic
    {
        private readonly bool _runsAsWindowsService;

        public MainLogic(bool runsAsWindowsService)
        {
            _runsAsWindowsService = runsAsWindowsService;
        }

        public void Start()
        {
            throw new NotSupportedException("The background service runs as a separate process (runs as Windows service: " + _runsAsWindowsService + ").");
        }
    }

    public static class IBardServiceAdministratorProvider
    {
        /// <summary>The administrator of the service hosted in this process, when one is.</summary>
        public static IServiceAdministrator DefaultServiceAdministrator { get; set; }
    }
}
