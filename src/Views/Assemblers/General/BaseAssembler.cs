namespace iBardWpfClient.Views.Assemblers.General
{
    /// <summary>
    /// Joins views to their view models; ViewContainer builds it up and then calls Assembly.
    /// </summary>
    public abstract class BaseAssembler
    {
        public abstract void Assembly();
    }
}
