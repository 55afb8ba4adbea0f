/*
 * Names the two phases of ContainerController; Initialization, being zero, is a new controller's
 * mode.
 */
namespace iBardWpfClient.Infrastructure
{
    public enum ContainerMode
    {
        Initialization,
        AfterLogin
    }
}
