/*
 * A distinct subtype of the database backup wizard that adds no behaviour.
 */
namespace iBardWpfClient.ViewModels.Wizards.DBBackup
{
    public class DBBackupControlWizardVM : DBBackupWizardVM
    {
    }
}
