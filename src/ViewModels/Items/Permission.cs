/*
 * Holds a permission's display name and whether it grants write access; Write is fixed at
 * construction.
 */
namespace iBardWpfClient.ViewModels.Items
{
    public class Permission
    {
        public bool Write { get; private set; }
        public Permission(string name, bool write)
        {
            Name = name;
            Write = write;
        }
        #region Name

        public string Name { get; set; }

        #endregion
    }
}
