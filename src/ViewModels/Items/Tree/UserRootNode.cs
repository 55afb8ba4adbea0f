namespace iBardWpfClient.ViewModels.Items.Tree
{
    /// <summary>
    /// The user's own root folder, the top of the helper's tree.
    /// </summary>
    public class UserRootNode : RemoteNode
    {
        public UserRootNode(ITreeIBardTreePathHelper helper)
            : base(helper, null, helper.GetUserRootPath(), true)
        {
            helper.UserRoot = this;
        }
    }
}
