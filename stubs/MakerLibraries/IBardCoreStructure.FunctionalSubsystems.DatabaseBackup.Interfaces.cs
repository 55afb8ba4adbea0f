// Stand-in for the maker's database backup enums (IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces).
namespace IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces
{
    /// <summary>How the backup logs on to SQL Server (the code uses several names for each).</summary>
    public enum AuthenticationType
    {
        WindowsAuthentication,
        Windows = WindowsAuthentication,
        SqlServerAuthentication,
        SqlServer = SqlServerAuthentication,
        Credentials = SqlServerAuthentication
    }
}
