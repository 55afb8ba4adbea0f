namespace iBardWpfClient.Common.Remoting
{
    /// <summary>
    /// An action without arguments or result, run on the GUI thread by WpfGuiProvider.
    /// </summary>
    public delegate void VoidAction();
}
