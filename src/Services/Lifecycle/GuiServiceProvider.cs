/*
 * Exposes a GUI provider through a MarshalByRefObject, so callers in another process or domain
 * reach it by reference; LoginService sets the static provider field only while it registers.
 */
using System;
using IBardCoreStructure.HighLevelLogic.GUI;

namespace iBardWpfClient.Services.Lifecycle
{
    internal class HeartBeatThreadStopper
    {
        public bool Stop { get; set; }
    }

    public class GuiServiceProvider : MarshalByRefObject, IGuiServiceProvider
    {
        public static string HostAddress;

        public static IGuiProvider CurrentGuiProvider;
        public IGuiProvider GuiProvider { get { return CurrentGuiProvider; } }
    }
}
