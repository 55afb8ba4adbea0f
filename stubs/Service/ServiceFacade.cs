// Stand-in for the background service: the facade of one logged user and the facades it hands out.
using System;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.BGSynchronizationManagement;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.TaskScheduler;
using ServiceClientCommon;

namespace StandInService
{
    public partial class ServiceFacade : ServiceObject, IServiceFacade
    {
        public ServiceFacade(ServiceAdministrator administrator, Account account, IAuthCredentials credentials)
        {
            Administrator = administrator;
            Account = account;
            Credentials = credentials;
            UserActionsFacade = new UserActionsFacade(this);
            UserQueriesFacade = new UserQueriesFacade(this);
            TaskManagementFacade = new TaskManagementFacade(this);
            BackgroundSynchronization = new SynchronizationManager(this);
            ScheduleFacade = new Scheduler(this);
            SynchronizationDatabase = new SynchronizationDatabase(this);
            SQLServerBackup = new SQLServerBackupFeature(this);
            CredentialsStore = new CredentialsStore(this);
            ProfileConfiguration = new ProfileConfiguration(this);
            AvailableFeatures = new AvailableFeatures(this);
            CryptingProperties = new CryptingProperties(this);
            PackageCompressionFeature = new PackageCompressionFeature(this);
            GuiDispatcher = new GuiDispatcher(this);
            UploadSession = new TransferSession(this) { Upload = true };
            DownloadSession = new TransferSession(this);
        }

        public ServiceAdministrator Administrator { get; private set; }
        public Account Account { get; private set; }
        public IAuthCredentials Credentials { get; private set; }

        public string LoggedUserContext
        {
            get { return Account.Login; }
        }

        /// <summary>The GUI registered by the user, or null.</summary>
        public IGuiProvider Gui { get; private set; }

        public bool HasGui
        {
            get { return Gui != null; }
        }

        public IUserActionsFacade UserActionsFacade { get; private set; }
        public IUserQueriesFacade UserQueriesFacade { get; private set; }
        public ITaskManagementFacade TaskManagementFacade { get; private set; }
        public ISynchronizationManager BackgroundSynchronization { get; private set; }
        public IScheduler ScheduleFacade { get; private set; }
        public ISynchronizationDatabase SynchronizationDatabase { get; private set; }
        public ISQLServerBackupFeature SQLServerBackup { get; private set; }
        public ICredentialsStore CredentialsStore { get; private set; }
        public IProfileConfiguration ProfileConfiguration { get; private set; }
        public IAvailableFeatures AvailableFeatures { get; private set; }
        public ICryptingProperties CryptingProperties { get; private set; }
        public IPackageCompressionFeature PackageCompressionFeature { get; private set; }
        public IGuiDispatcher GuiDispatcher { get; private set; }
        public ITransferSession UploadSession { get; private set; }
        public ITransferSession DownloadSession { get; private set; }

        /// <summary>No regulation waits for the user's consent in the stand-in.</summary>
        public string CheckRegulations()
        {
            return null;
        }

        public void RegisterProvider(IGuiProvider provider)
        {
            Gui = provider;
            Administrator.Report("GUI registered for " + Account.Login);
        }

        /// <summary>Reads the GUI from its IGuiServiceProvider now: the GUI offers it only during this call.</summary>
        public void RegisterProvider(string guiServiceProviderUrl)
        {
            var serviceProvider = (IGuiServiceProvider)Activator.GetObject(typeof(IGuiServiceProvider), guiServiceProviderUrl);
            RegisterProvider(serviceProvider.GuiProvider);
        }

        public void UnRegisterProvider(IGuiProvider provider)
        {
            Gui = null;
            Administrator.Report("GUI unregistered for " + Account.Login);
        }
    }

    /// <summary>Base of the facades of one logged user.</summary>
    public abstract class UserFacadePart : ServiceObject
    {
        protected UserFacadePart(ServiceFacade owner)
        {
            Owner = owner;
        }

        public ServiceFacade Owner { get; private set; }

        public Account Account
        {
            get { return Owner.Account; }
        }
    }

    public partial class UserActionsFacade : UserFacadePart, IUserActionsFacade
    {
        public UserActionsFacade(ServiceFacade owner) : base(owner) { }
    }

    public partial class UserQueriesFacade : UserFacadePart, IUserQueriesFacade
    {
        public UserQueriesFacade(ServiceFacade owner) : base(owner) { }
    }

    public partial class TaskManagementFacade : UserFacadePart, ITaskManagementFacade
    {
        public TaskManagementFacade(ServiceFacade owner) : base(owner) { }

        /// <summary>The database wizard of the user's GUI takes the request over.</summary>
        public void AddDatabasesBackupTasksWithGUI(IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data.DBBackupData backupData, GuiProviderContext context)
        {
            Owner.GuiDispatcher.GetGui(context).ShowDatabaseBackupWizardWindow(backupData);
            Owner.Administrator.Report(string.Format("database backup of server {0} handed to the GUI of {1}", backupData.ServerName, Account.Login));
        }
    }

    public partial class SynchronizationDatabase : UserFacadePart, ISynchronizationDatabase
    {
        public SynchronizationDatabase(ServiceFacade owner) : base(owner) { }
    }

    public partial class SQLServerBackupFeature : UserFacadePart, ISQLServerBackupFeature
    {
        public SQLServerBackupFeature(ServiceFacade owner) : base(owner) { }
    }

    public partial class CredentialsStore : UserFacadePart, ICredentialsStore
    {
        public CredentialsStore(ServiceFacade owner) : base(owner) { }
    }

    public partial class ProfileConfiguration : UserFacadePart, IProfileConfiguration
    {
        public ProfileConfiguration(ServiceFacade owner) : base(owner) { }
    }

    public partial class AvailableFeatures : UserFacadePart, IAvailableFeatures
    {
        public AvailableFeatures(ServiceFacade owner) : base(owner) { }
    }

    public partial class CryptingProperties : UserFacadePart, ICryptingProperties
    {
        public CryptingProperties(ServiceFacade owner) : base(owner) { }
    }

    public partial class PackageCompressionFeature : UserFacadePart, IPackageCompressionFeature
    {
        public PackageCompressionFeature(ServiceFacade owner) : base(owner) { }
    }

    public partial class TransferSession : UserFacadePart, ITransferSession
    {
        public TransferSession(ServiceFacade owner) : base(owner) { }
    }

    public class GuiDispatcher : UserFacadePart, IGuiDispatcher
    {
        public GuiDispatcher(ServiceFacade owner) : base(owner) { }

        /// <summary>The stand-in serves one GUI per user, whatever the context.</summary>
        public IGuiProvider GetGui(GuiProviderContext context)
        {
            return Owner.Gui;
        }
    }
}
