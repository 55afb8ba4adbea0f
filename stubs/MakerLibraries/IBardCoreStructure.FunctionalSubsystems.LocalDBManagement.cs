// Stand-in for the maker's local database of synchronized elements (IBardCoreStructure.FunctionalSubsystems.LocalDBManagement).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IBardCommon.Paths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using ServiceClientCommon.Interfaces;

namespace IBardCoreStructure.FunctionalSubsystems.LocalDBManagement
{
    /// <summary>A backup task of any kind (a synchronization root, a database, a database server).</summary>
    public interface IBackupTask
    {
        /// <summary>Lets the visitor handle the task by its kind; see BackupTaskVisitor.VisitTask.</summary>
        bool Accept(BackupTaskVisitor visitor);
    }

    /// <summary>
    /// Base of visitors of backup tasks. A subclass declares public bool Visit(X task) methods for
    /// the task interfaces it handles; the visitor is used by reference across remoting.
    /// </summary>
    public abstract class BackupTaskVisitor : MarshalByRefObject
    {
        /// <summary>Calls the Visit method whose parameter type the task implements; false when none fits.</summary>
        public bool VisitTask(IBackupTask task)
        {
            MethodInfo visit = GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Visit" && m.ReturnType == typeof(bool) && m.GetParameters().Length == 1)
                .FirstOrDefault(m => m.GetParameters()[0].ParameterType.IsInstanceOfType(task));
            return visit != null && (bool)visit.Invoke(this, new object[] { task });
        }
    }

    /// <summary>A local element kept in step with a remote one.</summary>
    public interface ISynchronizedElement
    {
        IBardLocalPath LocalPath { get; }
        IBardVisualRemotePath RemotePath { get; }
    }

    /// <summary>A local folder or file backed up (or synchronized both ways) into a remote folder.</summary>
    public interface ISynchronizationRoot : IBackupTask
    {
        IBardLocalPath LocalPath { get; }
        IBardVisualRemotePath TargetRemotePath { get; }
        bool TwoWaySync { get; }
        bool Compression { get; set; }
        EncryptionType Encrypted { get; }
        long FilterID { get; set; }
        long? ScheduleID { get; set; }
        bool ForceVSS { get; set; }
        bool ForceHashsum { get; set; }

        /// <summary>The stored credentials of a network location, if any.</summary>
        int? CredentialsId { get; }

        /// <summary>The id of the task in the server's database, once it has one.</summary>
        long? DatabaseID { get; }
    }

    public interface ISynchronizationDatabase : IProfilesDatabase
    {
        ICollection<ISynchronizationRoot> GetRootElements();

        /// <summary>The root of the local path, or null.</summary>
        ISynchronizationRoot GetRootNode(IBardLocalPath localPath);

        FilterData GetDefaultFilter();
        IList<IScheduleDescriptor> GetSchedulesDescriptors();
        string GetScheduleName(long scheduleId);
        void SetFilter(ISynchronizationRoot root, long filterId);
        void UpdateCompression(ISynchronizationRoot root, bool compression);
        void UpdateForceVSS(ISynchronizationRoot root, bool forceVss);
        void UpdateTaskDatabaseID(ISynchronizationRoot root, long? databaseId);
    }
}
