namespace iBardWpfClient.Services.General
{
    /// <summary>
    /// A client service that ModelContainer registers and opens.
    /// </summary>
    public interface IServiceBase
    {
        void Open();

        void Close();
    }
}
