// Stand-in for the background service: the facade members not served yet. Each moves to the file of
// its area once it does its work on the service's state.
using System;
using System.Collections.Generic;
using IBardCommon.Paths;
using IBardCommon.Paths.LocalPaths;
using IBardCoreStructure.DataElements;
using IBardCoreStructure.FunctionalSubsystems;
using IBardCoreStructure.FunctionalSubsystems.CachedFileSystem;
using IBardCoreStructure.FunctionalSubsystems.CredentialsStore;
using IBardCoreStructure.FunctionalSubsystems.Crypt;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup;
using IBardCoreStructure.FunctionalSubsystems.DatabaseBackup.Data;
using IBardCoreStructure.FunctionalSubsystems.LocalDBManagement;
using IBardCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using IBardCoreStructure.FunctionalSubsystems.WorkingCopies;
using IBardCoreStructure.HighLevelLogic;
using IBardCoreStructure.HighLevelLogic.GUI;
using IBardCoreStructure.RemoteCommunication;
using IBardCoreStructure.RemoteCommunication.CSM;
using IBardHighLevel.UserActionsFacadeHelpers;
using IBardRemoteActions.SourceAccess.MountedDriveConnections;
using ServiceClientCommon;

#pragma warning disable 67

namespace StandInService
{
    public partial class UserQueriesFacade
    {
        public void RefreshAccountInfo()
        {
            throw new NotImplementedException();
        }
    }

    public partial class ServiceFacade
    {
        public IAccount GetAccountInformation()
        {
            throw new NotImplementedException();
        }
    }
}
